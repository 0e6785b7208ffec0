/*
 * Singleton that fills GeneralGameConfig from Unity RemoteSettings. On Awake and on each
 * RemoteSettings update, it reads the string stored under the config's key and passes it to
 * LoadGameConfig. A missing or empty value leaves the config untouched and only logs.
 */
using UnityEngine;

public class RemoteSettingsUtility : MonoBehaviour
{
    public static RemoteSettingsUtility Instance => instance;

    private static RemoteSettingsUtility instance;
    [SerializeField] private GeneralGameConfig _generalConfig;

    public GeneralGameConfig GeneralConfig => _generalConfig;

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
        {
            // A duplicate returns before loading so only the singleton applies the config.
            Destroy(gameObject);
            return;
        }

        UpdateConfig();
    }

    private void OnEnable()
    {
        // The subscription lives between OnEnable and OnDisable, so a disabled object ignores
        // updates.
        UnityEngine.RemoteSettings.Updated += UpdateConfig;
    }

    private void OnDisable()
    {
        UnityEngine.RemoteSettings.Updated -= UpdateConfig;
    }

    public void UpdateConfig()
    {
        if (UnityEngine.RemoteSettings.HasKey(_generalConfig.ConfigKey) &&
            !string.IsNullOrEmpty(UnityEngine.RemoteSettings.GetString(_generalConfig.ConfigKey)))
        {
            LoadConfig(UnityEngine.RemoteSettings.GetString(_generalConfig.ConfigKey));
            Debug.Log("saved remote setting");
        }
        else
        {
            Debug.Log("default remote setting");
        }
    }

    private void LoadConfig(string encryptedString)
    {
        _generalConfig.LoadGameConfig(encryptedString);
    }

}
