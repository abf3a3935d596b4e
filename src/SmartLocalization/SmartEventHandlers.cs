using UnityEngine;

namespace SmartLocalization
{
    // Delegate definitions
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);
}
