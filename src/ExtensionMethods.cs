/*
 * Small extension helpers for DOTween and UI components, plus lookup tables for the game's enums.
 * They turn a stage's integer StageMode into a Modes value, and a Modes or SkinType value into a
 * price, display name, description, level number or localized skin name. Each method is a
 * stateless switch or cast; only GetSkinName reads shared state, the TextList of the DataManager
 * singleton. MenuManager uses these to build its creator choices, price the BuyMode pop-up and
 * label skin buttons.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class ExtensionMethods {
    /// <summary>
    /// Asks DOTween whether any active tween has the Transform's GameObject as its id or target; a
    /// tween whose target is the Transform itself is a different object and is not counted here.
    /// </summary>
    public static bool IsTweening(this Transform argObject) {
        return DOTween.IsTweening(argObject.gameObject);
    }

    /// <summary>
    /// Casts with as, so a plain Transform gives null instead of throwing; MenuManager reads the
    /// menu root's sizeDelta through it.
    /// </summary>
    public static RectTransform rect(this Transform transform) {
        return transform as RectTransform;
    }

    /// <summary>
    /// Returns the same Image it is called on.
    /// </summary>
    public static Image image(this Image image) {
        return image;
    }

    /// <summary>
    /// Reads the sprite from the Image component on the button's GameObject, so the button is
    /// expected to carry one.
    /// </summary>
    public static Sprite sprite(this Button button) {
        return button.GetComponent<Image>().sprite;
    }

    /// <summary>
    /// Setter counterpart: replaces the sprite on that same Image.
    /// </summary>
    public static void sprite(this Button button, Sprite argSprite) {
        button.GetComponent<Image>().sprite = argSprite;
    }

    /// <summary>
    /// Maps StageMode 0 through 10 onto Modes in the order of the cases; for example 3 gives BigS
    /// and 9 gives Daily. Any other number matches no case and returns default(Modes), the enum's
    /// zero value.
    /// </summary>
    public static Modes GetModes(this Stage argStage) {
        Modes temp = default;
        switch (argStage.StageMode) {
            case 0:
                temp = Modes.KingsPloyS;
                break;
            case 1:
                temp = Modes.Kloyphasu;
                break;
            case 2:
                temp = Modes.SSploy;
                break;
            case 3:
                temp = Modes.BigS;
                break;
            case 4:
                temp = Modes.MaewKanSai;
                break;
            case 5:
                temp = Modes.Poihiew;
                break;
            case 6:
                temp = Modes.Sarotsarai;
                break;
            case 7:
                temp = Modes.Maemaisomtum;
                break;
            case 8:
                temp = Modes.Ying;
                break;
            case 9:
                temp = Modes.Daily;
                break;
            case 10:
                temp = Modes.Creator;
                break;
        }
        return temp;
    }

    /// <summary>
    /// Same table as the Stage overload, for CreatorStageData; a change to the numbering has to be
    /// made in both switches.
    /// </summary>
    public static Modes GetModes(this CreatorStageData argStage) {
        Modes temp = default;
        switch (argStage.StageMode) {
            case 0:
                temp = Modes.KingsPloyS;
                break;
            case 1:
                temp = Modes.Kloyphasu;
                break;
            case 2:
                temp = Modes.SSploy;
                break;
            case 3:
                temp = Modes.BigS;
                break;
            case 4:
                temp = Modes.MaewKanSai;
                break;
            case 5:
                temp = Modes.Poihiew;
                break;
            case 6:
                temp = Modes.Sarotsarai;
                break;
            case 7:
                temp = Modes.Maemaisomtum;
                break;
            case 8:
                temp = Modes.Ying;
                break;
            case 9:
                temp = Modes.Daily;
                break;
            case 10:
                temp = Modes.Creator;
                break;
        }
        return temp;
    }

    /// <summary>
    /// Unlock price of a mode. Kloyphasu costs 120 and each later case adds 120, up to 960 for
    /// Ying; KingsPloyS, Daily, Creator and any unlisted value cost 0. MenuManager.BuyMode passes
    /// this to DataManager.useStar, and showPopUp swaps in an error text when DataManager.Star is
    /// below it, e.g. 300 stars against BigS's 360.
    /// </summary>
    public static int GetModePrice(this Modes argMode) {
        switch (argMode) {
            case Modes.Kloyphasu:
                return 120;
            case Modes.SSploy:
                return 240;
            case Modes.BigS:
                return 360;
            case Modes.MaewKanSai:
                return 480;
            case Modes.Poihiew:
                return 600;
            case Modes.Sarotsarai:
                return 720;
            case Modes.Maemaisomtum:
                return 840;
            case Modes.Ying:
                return 960;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Display name used on the creator mode choices; the default branch returns the same name as
    /// KingsPloyS, so an unlisted value shows under that mode's name.
    /// </summary>
    public static string GetStageName(this Modes argModes) {
        string name = "";
        switch (argModes) {
            case Modes.Creator:
                name = "My Level";
                break;
            case Modes.Daily:
                name = "Daily";
                break;
            case Modes.Kloyphasu:
                name = "Kloysamarn";
                break;
            case Modes.KingsPloyS:
                name = "Kun Pluang";
                break;
            case Modes.BigS:
                name = "Build S";
                break;
            case Modes.MaewKanSai:
                name = "Maew Kan Sai";
                break;
            case Modes.Poihiew:
                name = "Poi Hiew";
                break;
            case Modes.Maemaisomtum:
                name = "Mam Mai Som Tum";
                break;
            case Modes.Ying:
                name = "Ying";
                break;
            case Modes.Sarotsarai:
                name = "Sarot Sarai";
                break;
            case Modes.SSploy:
                name = "S Ploy";
                break;
            default:
                name = "Kun Pluang";
                break;
        }
        return name;
    }

    /// <summary>
    /// Only Creator and Daily have their own text; every other mode shares the default description.
    /// </summary>
    public static string GetStageDescription(this Modes argModes) {
        string description = "";
        switch (argModes) {
            case Modes.Creator:
                description = "Levels the players created using Level Editor.";
                break;
            case Modes.Daily:
                description = "Levels that will be changed every UTC+7 midnight";
                break;
            default:
                description = "Kun Pluang's special level.";
                break;

        }
        return description;
    }

    /// <summary>
    /// Level number in an order that differs from the enum: Kloyphasu is 1, KingsPloyS 2 and SSploy
    /// 9. Daily, Creator and any other value keep the initial 0.
    /// </summary>
    public static int GetStageLevel(this Modes argModes) {
        int level = 0;
        switch (argModes) {
            case Modes.Kloyphasu:
                level = 1;
                break;
            case Modes.KingsPloyS:
                level = 2;
                break;
            case Modes.BigS:
                level = 3;
                break;
            case Modes.MaewKanSai:
                level = 4;
                break;
            case Modes.Poihiew:
                level = 5;
                break;
            case Modes.Maemaisomtum:
                level = 6;
                break;
            case Modes.Ying:
                level = 7;
                break;
            case Modes.Sarotsarai:
                level = 8;
                break;
            case Modes.SSploy:
                level = 9;
                break;
        }
        return level;
    }

    /// <summary>
    /// Each listed skin maps to its own key in DataManager.Instance.TextList, so the name follows
    /// the loaded language; Default and any unlisted skin fall back to one shared key.
    /// </summary>
    public static string GetSkinName(this SkinType argSkin) {
        string name = "";
        switch (argSkin) {
            case SkinType.Kloy_Basic:
                name = DataManager.Instance.TextList["TXT2500"];
                break;
            case SkinType.Kloy_Deco:
                name = DataManager.Instance.TextList["TXT2510"];
                break;
            case SkinType.Big_Basic:
                name = DataManager.Instance.TextList["TXT2520"];
                break;
            case SkinType.Big_Deco:
                name = DataManager.Instance.TextList["TXT2530"];
                break;
            case SkinType.MeawKanSai_Basic:
                name = DataManager.Instance.TextList["TXT2540"];
                break;
            case SkinType.MeawKanSai_Deco:
                name = DataManager.Instance.TextList["TXT2550"];
                break;
            case SkinType.Ying_Basic:
                name = DataManager.Instance.TextList["TXT2560"];
                break;
            case SkinType.Ying_Deco:
                name = DataManager.Instance.TextList["TXT2570"];
                break;
            case SkinType.Ploy_Basic:
                name = DataManager.Instance.TextList["TXT2580"];
                break;
            case SkinType.Ploy_Deco:
                name = DataManager.Instance.TextList["TXT2590"];
                break;
            case SkinType.PoiHiew_Basic:
                name = DataManager.Instance.TextList["TXT2600"];
                break;
            case SkinType.PoiHiew_Deco:
                name = DataManager.Instance.TextList["TXT2610"];
                break;
            case SkinType.MaemaiSomtum_Basic:
                name = DataManager.Instance.TextList["TXT2620"];
                break;
            case SkinType.MaemaiSomtum_Deco:
                name = DataManager.Instance.TextList["TXT2630"];
                break;
            case SkinType.Sarot_Basic:
                name = DataManager.Instance.TextList["TXT2640"];
                break;
            case SkinType.Sarot_Deco:
                name = DataManager.Instance.TextList["TXT2650"];
                break;
            default:
                name = DataManager.Instance.TextList["TXT1750"];
                break;
        }
        return name;
    }
}
