// The physics layers of the game objects. These numbers are the only place the layers are defined: the scene puts its
// objects on GameLayers.X.Value and the code tests gameObject.layer and builds masks (1 << Value) from them.
public static class GameLayers
{
    public static readonly GameLayer Box = new GameLayer(8);
    public static readonly GameLayer Character = new GameLayer(9);
    public static readonly GameLayer Hiding = new GameLayer(10);
    public static readonly GameLayer HitBox = new GameLayer(11);
    public static readonly GameLayer Tree = new GameLayer(12);
    public static readonly GameLayer Wall = new GameLayer(13);
    public static readonly GameLayer Weapon = new GameLayer(14);
}

public struct GameLayer
{
    public readonly int Value;

    public GameLayer(int value)
    {
        Value = value;
    }
}
