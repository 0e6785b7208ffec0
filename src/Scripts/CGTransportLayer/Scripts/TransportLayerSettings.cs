/*
 * Keeps the logging and production flags in a settings asset loaded on first use. Instance loads
 * the asset named TransportLayerSettings from Resources. If none is found, it creates an in-memory
 * instance whose flags start true and are not saved to disk. The setters write only when the value
 * changes, and then call DirtyEditor.
 */
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public class TransportLayerSettings : ScriptableObject
    {
        const string TransportLayerSettingsAssetName = "TransportLayerSettings";
        const string TransportLayerSettingsPath = "DalraVo/TransportLayer/Resources";
        const string TransportLayerSettingsAssetExtension = ".asset";

        static TransportLayerSettings instance;

        [SerializeField]
        bool logging = true;

        [SerializeField]
        bool production = true;

        public static bool Logging
        {
            get
            {
                return Instance.logging;
            }
            set
            {
                // Skips both the write and the DirtyEditor call when the value is unchanged.
                if (Instance.logging != value)
                {
                    Instance.logging = value;

                    DirtyEditor();
                }
            }
        }

        public static bool Production
        {
            get
            {
                return Instance.production;
            }
            set
            {
                if (Instance.production != value)
                {
                    Instance.production = value;

                    DirtyEditor();
                }
            }
        }

        static TransportLayerSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    // Loaded by name, without an extension, from any Resources folder; the result,
                    // or the fallback below, is cached for later calls.
                    instance = Resources.Load(TransportLayerSettingsAssetName) as TransportLayerSettings;

                    if (instance == null)
                    {
                        instance = CreateInstance<TransportLayerSettings>();
                    }
                }

                return instance;
            }
        }

        public static void SettingsChanged()
        {
            DirtyEditor();
        }

        static void DirtyEditor()
        {
        }

    }


}
