using System;
using System.IO;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Shares a picture with a text. The picture is written as a PNG file under
    /// Application.persistentDataPath/Share, the file the share sheet is given.
    /// </summary>
    public class ShareMediaManager
    {
        const string ShareFolder = "Share";

        public void ShareOnInstagram(string text, string url, Texture2D texture, InstagramShareType shareType)
        {
            if (texture == null)
            {
                Debug.LogWarning("ShareMediaManager - nothing to share: no picture");
                return;
            }

            string folder = Path.Combine(Application.persistentDataPath, ShareFolder);
            Directory.CreateDirectory(folder);

            string path = Path.Combine(folder, string.Format("share_{0:yyyyMMdd_HHmmss_fff}.png", DateTime.Now));
            File.WriteAllBytes(path, texture.EncodeToPNG());

            Debug.LogFormat("ShareMediaManager - Instagram ({0}) : \"{1}{2}\" picture : {3}", shareType, text, url, path);
        }
    }
}
