using UnityEngine;

// The screen's shape: viewVector is the view's aspect vector (width / height, 1). BunnyManager keeps its spawns
// viewVector.magnitude * 2.5 units in from the map edge.
public class UI : MonoBehaviour
{
    private static UI instance;

    public static UI Instance
    {
        get { return instance; }
    }

    public Vector2 viewVector;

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

        viewVector = new Vector2((float)Screen.width / Screen.height, 1f);
    }
}
