/*
 * Draws a corner minimap that scrolls a cropped view of one map texture under a fixed, rotating
 * player icon, and on request animates it into a larger whole-map view with mission markers and
 * star ratings. StartMe finds the Player, the Missions object and the GuiButtonRect on this
 * object, and derives every size from that button's width, so it must run before Update or OnGUI
 * use those sizes. Step is the shared state: wholemapShow and wholemapHide set it, Update animates
 * the map width from it, and OnGUI picks what to draw from it. World x and z are turned into map
 * pixels by ProjectionMap.
 */
using UnityEngine;

public class MapGui : MonoBehaviour
{
    public float Speed = 10.0f;
    public float ZoomMiniMap = 0.3f;
    public bool isActive = true;

    /// <summary>
    /// Half of ZoomMiniMap, used to centre the cropped texture window on the player; it is set only
    /// in StartMe, so a later change to ZoomMiniMap needs StartMe again.
    /// </summary>
    float ZoomMiniMapDIV2;

    public Texture txtMap;
    public Texture txtPlayer;
    public Texture txtLevel;

    public Texture txtStarOn;
    public Texture txtStarOff;

    private Rect rectMap;
    private Rect rectMiniLevel;
    private Rect rectMiniPlayer;
    private Rect rectMiniMap;

    private float wMiniMap;
    private float wWholeMap;
    private float wFrom;
    private float currentW;
    private float wMiniPlayer;
    private float wWholePlayer;
    private float wWholeLevel;
    private float wStar;

    private Vector2 centerPlayer;

    /// <summary>
    /// Display state: 0 is the minimap, 1 is growing to the whole map, 3 is the whole map, 2 is
    /// shrinking back to the minimap.
    /// </summary>
    private int Step = 0;
    /// <summary>
    /// Animation progress from 0 to 1, advanced by Time.deltaTime * Speed; with Speed 10 it passes
    /// 1 after about 0.1 s.
    /// </summary>
    private float timeStep = 0;
    /// <summary>
    /// Map pixels per world unit, wWholeMap / 3000; with a 660 px map one world unit is 0.22 px.
    /// </summary>
    private float ratioMap2D3D;
    private bool initFont = false;

    private Transform playerPosition;
    private StartMission[] allLevelPositions;
    private ManageMission manageMission;

    GuiButtonRect myButton;

    public int mapN;
    public GameObject garageButton;

    /// <summary>
    /// The flight scene starts the map here: every Awake has run by now, so StartUp has placed
    /// the Player and the Missions are there.
    /// </summary>
    void Start()
    {
        StartMe();
    }

    public void StartMe()
    {
        initFont = false;
        isActive = true;

        playerPosition = GameObject.Find("Player").transform;

        manageMission = GameObject.Find("Missions").GetComponent<ManageMission>();
        allLevelPositions = GameObject.Find("Missions").GetComponentsInChildren<StartMission>();

        myButton = GetComponent<GuiButtonRect>();

        wMiniMap = myButton.myRect.width;
        // The whole map is 3.3 times the minimap but never taller than the screen: a 200 px button
        // on a 1080 px screen gives min(1080, 660) = 660.
        wWholeMap = Mathf.Min(Screen.height, wMiniMap * 3.3f);
        // Icon sizes follow from those widths: with the numbers above the minimap player is 20 px,
        // the whole-map player and mission icons 33 px, and each star 19.8 px.
        wMiniPlayer = wMiniMap * 0.1f;
        wWholePlayer = wWholeMap * 0.05f;
        wWholeLevel = wWholeMap * 0.05f;
        wStar = wWholeLevel * 0.6f;

        ratioMap2D3D = wWholeMap / 3000.0f;

        ZoomMiniMapDIV2 = ZoomMiniMap / 2.0f;

        currentW = wMiniMap;
        Step = 0;
        // The map is anchored to the top-right corner; Update rebuilds it from Screen.width
        // whenever the width changes.
        rectMap = new Rect(Screen.width - wMiniMap, 0, wMiniMap, wMiniMap);
        // The minimap player icon stays fixed at the centre of the minimap, and the texture
        // scrolls underneath it instead.
        rectMiniPlayer = new Rect((rectMap.x + rectMap.width / 2.0f) - wMiniPlayer / 2.0f, (rectMap.y + rectMap.height / 2.0f) - wMiniPlayer / 2.0f, wMiniPlayer, wMiniPlayer);
        centerPlayer = new Vector2(rectMiniPlayer.x + wMiniPlayer / 2.0f, rectMiniPlayer.y + wMiniPlayer / 2.0f);
        // Texture coordinates in the 0..1 range: a zoom of 0.3 shows 30% of the map texture on
        // each axis; x and y are set every OnGUI call.
        rectMiniMap = new Rect(0, 0, ZoomMiniMap, ZoomMiniMap);

    }




    // Update is called once per frame
    void Update()
    {


        // Growing: lerp from the width held when the animation started up to the whole-map width,
        // then settle on Step 3 so markers get drawn.
        if (Step == 1)
        {
            timeStep += Time.deltaTime * Speed;
            if (timeStep < 1.0f)
            {
                currentW = Mathf.Lerp(wFrom, wWholeMap, timeStep);
            }
            else
            {
                currentW = wWholeMap;
                Step = 3;
            }
            // Rebuilt every animation frame so the square stays glued to the right edge while it
            // resizes.
            rectMap = new Rect(Screen.width - currentW, 0, currentW, currentW);
        }
        else if (Step == 2)
        {
            timeStep += Time.deltaTime * Speed;
            if (timeStep < 1.0f)
            {
                currentW = Mathf.Lerp(wFrom, wMiniMap, timeStep);
            }
            else
            {
                currentW = wMiniMap;
                Step = 0;
            }
            rectMap = new Rect(Screen.width - currentW, 0, currentW, currentW);
        }
    }

    public void wholemapShow()
    {
        if (!isActive)
        {
            return;
        }

        // The garage button stays hidden while the large map is up; wholemapHide turns it back on.
        garageButton.SetActive(false);
        Step = 1;
        // Starting from currentW rather than wMiniMap lets a show issued halfway through a hide
        // reverse from the current size; wholemapHide does the same.
        wFrom = currentW;
        timeStep = 0.0f;
        GetComponent<AudioSource>().Play();
    }

    public void wholemapHide()
    {
        if (!isActive)
        {
            return;
        }

        garageButton.SetActive(true);
        Step = 2;
        wFrom = currentW;
        timeStep = 0.0f;
        GetComponent<AudioSource>().Play();
    }

    void OnGUI()
    {
        if (!isActive)
        {
            return;
        }

        int AdMobDepth = 2;

        // A higher GUI depth draws beneath GUI code that uses a lower depth.
        GUI.depth = AdMobDepth;
        GUI.skin = Config.guiskin;

        // The label font size is scaled once per StartMe, e.g. 10 * a width ratio of 1.5 gives 15.
        if (!initFont)
        {
            initFont = true;
            GUI.skin.GetStyle("GameLabelMission").fontSize = Mathf.RoundToInt(10 * Config.WidthRatio);
        }

        if ((Step == 0) || (Step == 2))
        {
            // Projected position divided by wWholeMap equals x / 3000 + 0.5, so a player at x = 0
            // with zoom 0.3 gets a window from 0.35 to 0.65. The minimap uses z where the whole
            // map uses -z because texture coordinates count y upward while GUI rects count it
            // downward.
            rectMiniMap.x = (ProjectionMap(playerPosition.position.x) / wWholeMap) - ZoomMiniMapDIV2;
            rectMiniMap.y = (ProjectionMap(playerPosition.position.z) / wWholeMap) - ZoomMiniMapDIV2;
            GUI.DrawTextureWithTexCoords(rectMap, txtMap, rectMiniMap, true);


            // The rotation applies to everything drawn after it in this call, which is why the
            // player icon is the last thing drawn.
            GUIUtility.RotateAroundPivot(playerPosition.eulerAngles.y, centerPlayer);
            GUI.DrawTexture(rectMiniPlayer, txtPlayer);
        }
        else if ((Step == 3) || (Step == 1))
        {


            // While growing (Step 1) only the full texture is drawn; markers appear once Step
            // reaches 3.
            GUI.DrawTexture(rectMap, txtMap);
            if (Step == 3)
            {
                Rect rectLevel = new Rect(0, 0, wWholeLevel, wWholeLevel);
                foreach (StartMission item in allLevelPositions)
                {

                    // Each mission icon is centred on its projected world position, offset by the
                    // map's top-left corner.
                    rectLevel.x = rectMap.x + ProjectionMap(item.transform.position.x) - wWholeLevel / 2.0f;
                    rectLevel.y = rectMap.y + ProjectionMap(-item.transform.position.z) - wWholeLevel / 2.0f;
                    // On map 1 the missions with IDs 18 and 11 are moved by 30% of the icon size;
                    // with a 33 px icon that is about 9.9 px.
                    if (mapN == 1)
                    {
                        if (item.ID == 18)
                        {
                            rectLevel.y += rectLevel.height * 0.3f;
                        }
                        else if (item.ID == 11)
                        {
                            rectLevel.x += rectLevel.width * 0.3f;
                            rectLevel.y -= rectLevel.height * 0.3f;
                        }
                    }

                    GUI.DrawTexture(rectLevel, txtLevel);

                    // The mission number is drawn across the top of the icon in a strip one star
                    // high.
                    GUI.Label(new Rect(rectLevel.x, rectLevel.y + rectLevel.height * 0.1f, rectLevel.width, wStar), FPLocalization.Instance.NumberToLocalizedString(item.nbMission.ToString()), "GameLabelMission");
                    // tabStar is indexed by mission position, not by ID, so the ID is converted
                    // first.
                    int pos = GarnonoUtils.MissionGetPosFromId(item.ID);
                    Rect rectStar = new Rect(0, 0, wStar, wStar);
                    rectStar.y = rectLevel.y + rectLevel.height * 0.6f;
                    rectStar.x = rectLevel.x + rectLevel.width / 2.0f - wStar * 1.5f;
                    // Stars light by count: left for more than 0, right for more than 2, middle
                    // for more than 1, so a value of 2 lights left and middle.
                    if (manageMission.tabStar[pos] > 0)
                    {
                        GUI.DrawTexture(rectStar, txtStarOn);
                    }
                    else
                    {
                        GUI.DrawTexture(rectStar, txtStarOff);
                    }

                    rectStar.x = rectLevel.x + rectLevel.width / 2.0f + wStar * 0.5f;
                    if (manageMission.tabStar[pos] > 2)
                    {
                        GUI.DrawTexture(rectStar, txtStarOn);
                    }
                    else
                    {
                        GUI.DrawTexture(rectStar, txtStarOff);
                    }

                    rectStar.x = rectLevel.x + rectLevel.width / 2.0f - wStar / 2.0f;
                    if (manageMission.tabStar[pos] > 1)
                    {
                        GUI.DrawTexture(rectStar, txtStarOn);
                    }
                    else
                    {
                        GUI.DrawTexture(rectStar, txtStarOff);
                    }

                }
                // The player marker uses the same projection and -z flip as the missions, so it
                // lines up with them.
                Rect rectPlayer = new Rect(rectMap.x + ProjectionMap(playerPosition.position.x) - wWholePlayer / 2.0f, rectMap.y + ProjectionMap(-playerPosition.position.z) - wWholePlayer / 2.0f, wWholePlayer, wWholePlayer);
                GUIUtility.RotateAroundPivot(playerPosition.eulerAngles.y, new Vector2(rectPlayer.x + wWholePlayer / 2.0f, rectPlayer.y + wWholePlayer / 2.0f));
                GUI.DrawTexture(rectPlayer, txtPlayer);
            }
        }

    }

    /// <summary>
    /// Maps a world coordinate to a pixel offset inside the whole map: 0 lands in the middle and
    /// ±1500 at the edges, e.g. 750 * 0.22 + 330 = 495 on a 660 px map.
    /// </summary>
    private float ProjectionMap(float v)
    {

        return v * ratioMap2D3D + wWholeMap / 2.0f;
    }

}
