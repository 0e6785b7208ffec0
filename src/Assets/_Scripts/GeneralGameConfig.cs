using System;
using DalraVo.RemoteSettings;
using UnityEngine;

// Game settings that can be changed remotely: RemoteSettingsUtility reads the encrypted JSON kept under ConfigKey in
// Unity Remote Settings and hands it here. The asset's own gameConfig is the default when there is none.
[CreateAssetMenu(fileName = "GeneralGameConfig", menuName = "RemoteSettings/GeneralGameConfig")]
public class GeneralGameConfig : ScriptableObject
{
    public string ConfigKey;
    [SerializeField] private string securityKey;

    public GameConfig gameConfig = new GameConfig();

    public void LoadGameConfig(string encryptedString)
    {
        string decryptedString;

        try
        {
            decryptedString = DalraVo.Security.DalraVoSecurity.DecryptStringAES(encryptedString, securityKey);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return;
        }

        GameConfig config;

        try
        {
            config = JsonUtility.FromJson<GameConfig>(decryptedString);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return;
        }

        if (config != null)
        {
            gameConfig = config;
        }
    }
}
