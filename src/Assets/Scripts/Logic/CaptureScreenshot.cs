using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton that captures the screen, a skin preview and a scoreboard shot into textures that are
/// kept until the next capture of the same kind replaces them.
/// </summary>
public class CaptureScreenshot : MonoBehaviour
{
    public static CaptureScreenshot instance;
    [SerializeField] private Camera secondaryCamera;
    [SerializeField] private RenderTexture capturedTexture;

    [SerializeField] public GameObject screenshotCanvasObject;
    public SkinshotCanvas skinshotCanvas;
    public CanvasScaler cs;
    public Texture2D iconTexture;

    public int paddingX;
    public int paddingY;
    public RawImage ScreenshotBackgrounRawImage;

    private Texture2D screenshotWithLogoTexture;
    private Texture2D screenshotTexture;
    private Texture2D skinShotTexture;
    private Texture2D screenshotWithScoreboardTexture;

    public Texture2D ScreenshotWithLogoTexture => screenshotWithLogoTexture;
    public Texture2D ScreenshotTexture => screenshotTexture;
    public Texture2D SkinShotTexture => skinShotTexture;
    public Texture2D ScreenshotWithScoreboardTexture => screenshotWithScoreboardTexture;
    private Color[][] iconPixels;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }


        // The ratio is a float because the reference resolution is a Vector2. For example, a width
        // of 1080 against a reference of 720 gives 1.5.
        var screenRatio = Screen.width / cs.referenceResolution.x;

        paddingX = (int)(paddingX * screenRatio);
        paddingY = (int)(paddingY * screenRatio);

        // This lowers the logo row by a fifth of the screen height, e.g. 384 px at a height of
        // 1920.
        paddingY -= Screen.height / 5;


        var tempOW = iconTexture.width;
        var tempOH = iconTexture.height;

        // The icon is scaled by the same ratio as the padding so it keeps its size relative to the
        // screen. For example, 100x100 at a ratio of 1.5 becomes 150x150.
        iconTexture = CaptureScreenshot.ScaledTexture(iconTexture, (int)(tempOW * screenRatio), (int)(tempOH * screenRatio));

        var pixels = iconTexture.GetPixels();
        // The array is indexed [x][y]. GetPixels returns rows from the bottom up, so pixel (x, y)
        // sits at x + y * width.
        iconPixels = new Color[iconTexture.width][];
        for (int i = 0; i < iconTexture.width; i++)
        {
            iconPixels[i] = new Color[iconTexture.height];
            for (int j = 0; j < iconTexture.height; j++)
            {
                iconPixels[i][j] = pixels[i + j * iconTexture.width];
            }
        }
    }
    public void TakeScreenshotWithLogo()
    {
        StartCoroutine(TakeScreenshotWithLogoCoroutine());
    }
    public IEnumerator TakeScreenshotWithLogoCoroutine()
    {
        if (screenshotWithLogoTexture != null)
        {
            Destroy(screenshotWithLogoTexture);
        }
        // Wait until the end of the frame to ensure all UI elements are rendered
        yield return new WaitForEndOfFrame();

        // Capture the screenshot

        var height = Screen.height;
        // Divides before multiplying, so the 4:5 crop is truncated. A height of 1920 or 1921 both
        // give a width of 1536.
        var width = height / 5 * 4;
        // Centres the crop horizontally on the screen.
        var originX = (Screen.width - width) / 2;

        screenshotWithLogoTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
        screenshotWithLogoTexture.ReadPixels(new Rect(originX, 0, width, height), 0, 0);

        int i = 0;
        int j = 0;


        // Centres the icon horizontally and places its bottom row at paddingY, counted from the
        // texture's bottom edge.
        int ix = (width - iconPixels.Length) / 2;
        for (i = 0; i < iconPixels.Length; i++)
        {
            for (j = 0; j < iconPixels[i].Length; j++)
            {
                // Blends by the icon's alpha: alpha 1 replaces the screenshot pixel and alpha 0
                // keeps it.
                screenshotWithLogoTexture.SetPixel(ix + i, paddingY + j, Color.Lerp(screenshotWithLogoTexture.GetPixel(ix + i, paddingY + j), iconPixels[i][j], iconPixels[i][j].a / 1));
            }
        }

        // GetPixel reads the CPU copy, so the blend loop works before this single upload to the
        // GPU.
        screenshotWithLogoTexture.Apply();
    }
    public void TakeScreenshot()
    {
        StartCoroutine(TakeScreenshotCoroutine());
    }
    public IEnumerator TakeScreenshotCoroutine()
    {
        if (screenshotTexture != null)
        {
            Destroy(screenshotTexture);
        }
        // Wait until the end of the frame to ensure all UI elements are rendered
        yield return new WaitForEndOfFrame();

        var height = Screen.height;
        // Rounds the height down to a multiple of 5, giving a square crop, e.g. 1922 becomes 1920.
        var width = height / 5 * 5;

        var originX = (Screen.width - width) / 2;
        // Capture the screenshot
        screenshotTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
        screenshotTexture.ReadPixels(new Rect(originX, 0, width, height), 0, 0);
        screenshotTexture.Apply();

        ScreenshotBackgrounRawImage.texture = screenshotTexture;
    }
    public void TakeSkinShoot(int skinIndex, System.Action onComplete)
    {
        StartCoroutine(TakeSkinShootCoroutine(skinIndex, onComplete));
    }
    public IEnumerator TakeSkinShootCoroutine(int skinIndex, System.Action onComplete)
    {
        if (skinShotTexture != null)
        {
            Destroy(skinShotTexture);
        }

        // The skin is set and the objects are enabled before the frame wait, so the render below
        // shows them.
        skinshotCanvas.SetSkin(skinIndex);

        skinshotCanvas.gameObject.SetActive(true);
        secondaryCamera.gameObject.SetActive(true);

        yield return new WaitForEndOfFrame();

        secondaryCamera.Render();
        // ReadPixels reads from RenderTexture.active. It must point at capturedTexture during the
        // read and be cleared afterwards so later reads use the screen again.
        RenderTexture.active = capturedTexture;
        skinShotTexture = new Texture2D(capturedTexture.width, capturedTexture.height, TextureFormat.RGB24, false);
        skinShotTexture.ReadPixels(new Rect(0, 0, capturedTexture.width, capturedTexture.height), 0, 0);
        skinShotTexture.Apply();
        RenderTexture.active = null;

        secondaryCamera.gameObject.SetActive(false);
        skinshotCanvas.gameObject.SetActive(false);

        // skinIndex must be a valid index into the store's skin list.
        skinShotTexture.name = SkinStoreManager.Instance.SkinStore.skins[skinIndex].name;

        onComplete?.Invoke();
    }
    public void TakeScreeshotWithScoreboard(int rank, int kill,int surviveTime, System.Action onComplete = null)
    {
        StartCoroutine(TakeScreeshotWithScoreboardCoroutine(rank, kill,surviveTime, onComplete));
    }
    public IEnumerator TakeScreeshotWithScoreboardCoroutine(int rank, int kill, int surviveTime, System.Action onComplete)
    {
        if (screenshotWithScoreboardTexture != null)
        {
            Destroy(screenshotWithScoreboardTexture);
        }

        screenshotCanvasObject.SetActive(true);
        secondaryCamera.gameObject.SetActive(true);

        // The scoreboard is filled before the frame wait so its UI is laid out by render time.
        ScreenshotScoreboard.Instance.SetScreenshot(rank, kill, surviveTime);

        yield return new WaitForEndOfFrame();

        secondaryCamera.Render();
        RenderTexture.active = capturedTexture;
        screenshotWithScoreboardTexture = new Texture2D(capturedTexture.width, capturedTexture.height, TextureFormat.RGB24, false);
        screenshotWithScoreboardTexture.ReadPixels(new Rect(0, 0, capturedTexture.width, capturedTexture.height), 0, 0);
        screenshotWithScoreboardTexture.Apply();
        RenderTexture.active = null;

        secondaryCamera.gameObject.SetActive(false);
        screenshotCanvasObject.SetActive(false);

        screenshotWithScoreboardTexture.name = "ScreenshotWithScoreboard";

        onComplete?.Invoke();
    }
    /// <summary>
    /// Returns an RGBA32 copy with mipmaps enabled, holding the same pixels as src.
    /// </summary>
    public static Texture2D DublicateTexture(Texture2D src)
    {
        //Convert the texture format to RGBA32, which is expected by the encoder.
        Texture2D texture = new Texture2D(src.width, src.height, TextureFormat.RGBA32, true);
        //Set the pixels of our duplicated texture to those of the one passed in.
        texture.SetPixels32(src.GetPixels32());
        //Return the newly created duplicated texture.
        return texture;
    }
    #region Scale functios

    /// <summary>
    /// Returns a scaled copy of given texture. 
    /// </summary>
    /// <param name="src">Source texure to scale</param>
    /// <param name="width">Destination texture width</param>
    /// <param name="height">Destination texture height</param>
    /// <param name="mode">Filtering mode</param>
    public static Texture2D ScaledTexture(Texture2D src, int width, int height, FilterMode mode = FilterMode.Trilinear)
    {
        // ReadPixels below reads the render target that GPUScale leaves bound, so that call must
        // come first.
        Rect texR = new Rect(0, 0, width, height);

        //Setup rendertexture and read data into new texture
        GPUScale(src, width, height, mode);

        Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, true);
        result.Resize(width, height);
        // The final argument recalculates mipmaps from the read pixels.
        result.ReadPixels(texR, 0, 0, true);
        return result;

    }

    /// <summary>
    /// Scales the texture data of the given texture.
    /// </summary>
    /// <param name="src">Texure to scale</param>
    /// <param name="width">New width</param>
    /// <param name="height">New height</param>
    /// <param name="fmode">Filtering mode</param>
    private static void GPUScale(Texture2D src, int width, int height, FilterMode fmode)
    {
        //We need the source texture in VRAM because we render with it
        src.filterMode = fmode;
        src.Apply(true);

        //Using RTT for best quality and performance. Thanks, Unity 5
        RenderTexture rt = new RenderTexture(width, height, 32);
        // The target is left bound on return so the caller's ReadPixels reads the scaled image.
        Graphics.SetRenderTarget(rt);

        //Setup 2D matrix in range 0..1, so nobody needs to know the size of the rendertarget
        GL.LoadPixelMatrix(0, 1, 1, 0);
        //Then clear & draw the texture to fill the entire RenderTexture
        GL.Clear(true, true, new Color(0, 0, 0, 0));
        // With the 0..1 pixel matrix, this rect covers the whole render target.
        Graphics.DrawTexture(new Rect(0, 0, 1, 1), src);
    }

    #endregion
}
