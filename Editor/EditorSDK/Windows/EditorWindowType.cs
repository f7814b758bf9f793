/*
 * Identifies SDK editor windows by explicit values 0 to 9. BuildingItemConfigEditor passes
 * SELECT_OBJECT and BUILDING_INTERACTION to WindowGenerator.GenerateWindow and casts the result to
 * the matching window class.
 */
using System;

namespace RaldaVio.SDK.EditorSDK.Windows
{
    /// <summary>
    /// Describes type of SDK editor window.
    /// </summary>
    [Serializable]
    public enum WindowType
    {
        ABOUT_SDK                   = 0,
        SPLASH_SCREEN               = 1,
        BUILD                       = 2,
        CHECK_UPDATE_SDK            = 3,
        MANAGE_UPLOAD_CONTENT       = 4,
        RELOGIN_INFO                = 5,
        IMPORT                      = 6,
        SELECT_OBJECT               = 7,
        BUILDING_INTERACTION        = 8,
        PRICE_INFO                  = 9
    }
}
