using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a localized text on its Text, in the current language.
/// </summary>
public class LocalizedText : MonoBehaviour
{
    [SerializeField]
    private string localizedTextID;

    private string localizedFullText;

    // The language of the text shown.
    private SystemLanguage shownLanguage;

    /// <summary>
    /// The id of the text to show.
    /// </summary>
    public string LocalizedTextID
    {
        set
        {
            this.localizedTextID = value;
            this.localizedFullText = null;
            Refresh();
        }
    }

    /// <summary>
    /// A text shown as given, but for the localization ids in it (upper-case words such as UNLOCK_LVL_TEXT), which are localized.
    /// </summary>
    public string LocalizedFullText
    {
        set
        {
            this.localizedFullText = value;
            Refresh();
        }
    }

    // A text shows its language from its first activation.
    private void Awake()
    {
        Refresh();
    }

    // A text shows a new language from its next update, or once active again if it was hidden.
    private void Update()
    {
        if (this.shownLanguage != UnitySingleton<LocalizationManager>.Instance.CurrentLanguage)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        LocalizationManager localizationManager = UnitySingleton<LocalizationManager>.Instance;
        this.shownLanguage = localizationManager.CurrentLanguage;
        string text;
        if (this.localizedFullText != null)
        {
            text = Regex.Replace(this.localizedFullText, "[A-Z][A-Z0-9_]*_[A-Z0-9_]+", match => localizationManager.HasLocalizedString(match.Value) ? localizationManager.GetLocalizedString(match.Value) : match.Value);
        }
        else if (!string.IsNullOrEmpty(this.localizedTextID))
        {
            text = localizationManager.GetLocalizedString(this.localizedTextID);
        }
        else
        {
            return;
        }
        GetComponent<Text>().text = text;
    }
}
