// The host's part for the Menu scene: the objects and prefabs that the scene and its
// resources would hold, built in code, then loaded so that their Awake and OnEnable run.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the Menu scene in code for the host. Build registers the prefabs and the MainGui skin
/// before Host.BeginScene, creates StartUp with fixed settings ahead of the Menu object, then hangs
/// the Menu46 panels, toggles and Text labels under a Canvas, leaving chooseUI, selectlevelPanel
/// and CoinPanel inactive. Label keys every Text in labels by its object name, so a repeated name
/// keeps only the last one, and adds setLanguageString only when a localization name is given. The
/// helper objects are looked up by name only after Host.EndScene. Panels reports each non-null menu
/// object, plus any active Player, with its activeInHierarchy.
/// </summary>
public class MenuScene
{
    public StartUp startUp;
    public Menu46 menu;
    public readonly Dictionary<string, Text> labels = new Dictionary<string, Text>();

    /// <summary>The prefabs and skin that StartUp loads from Resources.</summary>
    public static void RegisterResources()
    {
        Host.Prefab("ClicButton").AddComponent<AudioSource>();
        Host.Prefab("IASController");
        Host.Prefab("GoogleAnalytics");
        Host.Prefab("Admob");
        for (int i = 1; i <= 15; i++) Host.Prefab("heli/Heli" + i).AddComponent<Rigidbody>();
        GUISkin skin = new GUISkin { name = "MainGui" };
        skin.customStyles = new[] { new GUIStyle { name = "GameLabelMission" } };
        Host.Resources["MainGui"] = skin;
    }

    static GameObject Panel(string name, Transform parent, bool active = true)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        g.SetActive(active);
        return g;
    }

    Text Label(string name, Transform parent, string localizationName = null)
    {
        Text t = Panel(name, parent).AddComponent<Text>();
        if (localizationName != null) t.gameObject.AddComponent<setLanguageString>().LocalizationName = localizationName;
        labels[name] = t;
        return t;
    }

    /// <summary>The Menu scene: StartUp first, then the menu with its panels, as the scene orders them.</summary>
    public static MenuScene Build()
    {
        MenuScene s = new MenuScene();
        RegisterResources();
        Host.BeginScene();
        GameObject start = new GameObject("StartUp");
        s.startUp = start.AddComponent<StartUp>();
        s.startUp.initCAR = true;
        s.startUp.MapN = 1;
        s.startUp.defPos = new Vector3(0, 1, 0);

        new GameObject("EventSystem").AddComponent<EventSystem>();
        Transform canvas = new GameObject("Canvas").transform;
        GameObject menuObject = new GameObject("Menu");
        menuObject.AddComponent<AudioSource>();
        menuObject.AddComponent<menuawake>();
        Menu46 m = s.menu = menuObject.AddComponent<Menu46>();

        m.uiMenu = Panel("uiMenu", canvas);
        s.Label("PlayLabel", m.uiMenu.transform, "play");
        s.Label("GarageLabel", m.uiMenu.transform, "garage");
        s.Label("OptionsLabel", m.uiMenu.transform, "options");
        m.uiOption = Panel("uiOption", canvas);
        m.uiAbout = Panel("uiAbout", canvas);
        m.uiPub = Panel("uiPub", canvas);
        m.uiPubIas = Panel("uiPubIas", m.uiPub.transform);
        m.uiPubQuit = Panel("uiPubQuit", m.uiPub.transform);
        m.uiPubQuitYN = Panel("uiPubQuitYN", m.uiPubQuit.transform);
        m.uiPubQuitYNR = Panel("uiPubQuitYNR", m.uiPubQuit.transform);
        m.uiLoading = Panel("uiLoading", canvas);
        m.uiAds = Panel("uiAds", canvas);
        m.chooseUI = Panel("chooseUI", canvas, false);
        m.selectlevelPanel = Panel("selectlevelPanel", canvas, false);
        m.CoinPanel = Panel("CoinPanel", m.chooseUI.transform, false);
        m.togs = m.CoinPanel.AddComponent<Toggle>();

        m.background = Panel("background", canvas).AddComponent<Image>();
        m.background1 = new Sprite { name = "background1" };
        m.background2 = new Sprite { name = "background2" };
        m.background3 = new Sprite { name = "background3" };
        m.background4 = new Sprite { name = "background4" };

        m.optSound = Panel("optSound", m.uiOption.transform).AddComponent<Toggle>();
        m.optSound.onValueChanged.AddListener(on => m.onClickOptionSound());
        m.optLefthand = Panel("optLefthand", m.uiOption.transform).AddComponent<Toggle>();
        m.optLefthand.onValueChanged.AddListener(on => m.onClickOptionLefthand());

        m.KMtext = s.Label("KMtext", m.uiMenu.transform);
        m.Speedtext = s.Label("Speedtext", m.uiMenu.transform);
        m.StarNbLabel = s.Label("StarNbLabel", m.uiMenu.transform);
        m.Loading = s.Label("Loading", m.uiLoading.transform);
        m.Startext = s.Label("Startext", m.uiLoading.transform);
        m.BtGo = Panel("BtGo", m.uiLoading.transform);
        s.Label("GoLabel", m.BtGo.transform, "go");
        m.BtLoading = Panel("BtLoading", m.uiLoading.transform);
        m.IASi6 = Panel("IASi6", canvas);
        m.IASi6.AddComponent<GUITexture>();
        Host.EndScene();
        // The helper objects' prefabs keep them across scene loads.
        foreach (string name in new[] { "ClicButton", "IASController", "GoogleAnalytics", "Admob" })
            Object.DontDestroyOnLoad(GameObject.Find(name));
        return s;
    }

    /// <summary>The menu's objects that show or hide, by name, and whether each shows now.</summary>
    public IEnumerable<KeyValuePair<string, bool>> Panels()
    {
        Menu46 m = menu;
        foreach (GameObject g in new[] { m.uiMenu, m.uiOption, m.uiAbout, m.uiPub, m.uiPubQuit, m.uiLoading, m.uiAds, m.chooseUI, m.selectlevelPanel, m.CoinPanel, m.BtGo, m.BtLoading, m.IASi6, GameObject.Find("Player") })
            if (g != null) yield return new KeyValuePair<string, bool>(g.name, g.activeInHierarchy);
    }
}
