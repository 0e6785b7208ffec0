using UnityEngine;
using UnityEngine.UI;

namespace DalraVo.GDPRService
{
    /// <summary>
    /// Simple dialog with an input field (the email of a data request).
    /// </summary>
    public class FormDialog : SimpleDialog
    {
        [SerializeField]
        InputField inputField;

        public string GetData()
        {
            // Returns an empty string, never null, when no field is set, so callers can Trim the
            // result.
            return inputField != null ? inputField.text : string.Empty;
        }

        public void Clear()
        {
            if (inputField != null)
                inputField.text = string.Empty;
        }
    }
}
