/*
 * Builds a scrollable ranking list from Rank.Get data, creating one row per rank on first display
 * and relabelling existing rows on later displays. Start looks up the scene's UI components,
 * requests icon materials for the type 0 ranks through FacebookController, then draws the list.
 * items and iconOfItems are parallel lists indexed by row position. When the fetch-finished event
 * fires, or right after a redraw, OnFetchImageFinished copies each row's material from
 * iconMaterials. OnDisable destroys all rows and resets count, so the next display builds new rows
 * starting from the first rank.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RankingController : GameObjectPro
{
    public Transform rankingItemRoot;
    public UITable grid;
    public UIDraggableCamera draggableCamera;
    public UITextMulti[] tabLabels;
    public UITextMulti[] tabLabels2;
    public GameObject[] selectorEnable;
    public GameObject[] selectorDisable;
    public string rankingItemPath;
    public ScrollOptimize scrollOptimize;
    public Transform viewPortTopLeft;
    public Transform viewPortBottomRight;
    public UIViewport viewPort;
    public GameObject help;
    public GameObject gameController;

    /// <summary>
    /// Row spacing: the nth row added sits at y = -(n-1) * itemHeight, so with 88 the third row is
    /// placed at -176.
    /// </summary>
    public float itemHeight = 88f;

    Connector net;
    TitleSceneManager ui;
    FacebookController fb;

    /// <summary>
    /// Maps an icon key to a Material and is filled by fetchImageToMaterial; the "default" entry is
    /// used for rows whose icon has no material.
    /// </summary>
    public System.Collections.Hashtable iconMaterials = new Hashtable();

    void OnEnable()
    {
        // The handler is attached only while enabled, so fetched icons are applied only while the
        // list is active.
        FacebookController.onFetchImageToMaterialFinished += OnFetchImageFinished;
    }

    void OnDisable()
    {
        FacebookController.onFetchImageToMaterialFinished -= OnFetchImageFinished;

        // Rows are destroyed on disable and forgotten with their icons and count, so the next
        // display adds new ones from the first rank.
        foreach (GameObject obj in items) {
            Destroy(obj);
        }
        items.Clear();
        iconOfItems.Clear();
        count = 0;
        scrollOptimize.Clear();
    }

    // Use this for initialization
    void Start ()
    {
        gameController = GameObject.FindWithTag("GameController");
        net = gameController.GetComponent<Connector>();
        ui = gameController.GetComponent<TitleSceneManager>();
        fb = gameController.GetComponent<FacebookController>();

        // When these scene paths exist, the components found there replace the Inspector
        // assignments; otherwise the serialized references are kept.
        var g = GameObject.Find("Ranking List UI/Anchor/Offset");
        if (g != null)
        {
            rankingItemRoot = g.transform;
            grid = g.GetComponent<UITable>();
            scrollOptimize = g.GetComponent<ScrollOptimize>();
        }

        g = GameObject.Find("Ranking List UI/View Camera");
        if (g != null)
        {
            draggableCamera = g.GetComponent<UIDraggableCamera>();
            viewPort = g.GetComponent<UIViewport>();

            if (viewPort != null)
            {
                viewPort.topLeft = viewPortTopLeft;
                viewPort.bottomRight = viewPortBottomRight;
            }
        }

        items = new ArrayList();
        iconOfItems = new ArrayList();

        // Do the initial fetching of the images
        List<Rank> ranks = Rank.Get(0);
        if (ranks != null)
        {
            // Icons for every type 0 rank are requested in one call, and OnFetchImageFinished
            // later applies the results to the rows.
            string[] icons = new string[ranks.Count];

            for (int i = 0; i <= ranks.Count - 1; i++)
            {
                icons[i] = ranks[i].icon;
            }

            fb.fetchImageToMaterial(icons, iconMaterials, "Unlit/Texture");

            DisplayItems(currentType, displayAdv);
        }
    }

    void Update ()
    {
    }

    /// <summary>
    /// Index into Rank.Get, Constant.advBound and Constant.tabAdvs; OnRankingChange changes it.
    /// </summary>
    int currentType = 0;
    /// <summary>
    /// Number of rows added since the last clear; it sets both the new row's rank label and its
    /// vertical offset.
    /// </summary>
    int count = 0;

    void AddItem(string _name, int _level, float _value, string _key, string _icon)
    {
        // Incremented first, so the first row gets rank 1 and y = 0.
        count++;

        GameObject item = InstantiateObject(rankingItemPath, rankingItemRoot, new Vector3(0, -(count - 1) * itemHeight, 0), Vector3.zero, Vector3.one);

        AssignValueHelper(item, count, _name, _level, _value, _key);

        UIDragCamera drag = item.GetComponent<UIDragCamera>();
        drag.draggableCamera = draggableCamera;

        // Repositioning after every add keeps the table layout in step before the row is
        // registered with scrollOptimize.
        grid.Reposition();
        scrollOptimize.Add(item);

        items.Add(item);

        // Kept at the same index as the row in items, because OnFetchImageFinished pairs the two
        // lists by position.
        iconOfItems.Add(_icon);
    }

    public ArrayList items = new ArrayList();
    public ArrayList iconOfItems = new ArrayList();

    void AssignValueHelper(GameObject _g, int _rank, string _name, int _level, float _value, string _key)
    {
        UIWidgets w = _g.GetComponent<UIWidgets>();

        w.labels[(int) ItemWidgets.RankingItemWidgets.Rank].text = _rank.ToString();
        // Shows the score with one decimal place, so 12.34 displays as "12.3".
        w.labels[(int) ItemWidgets.RankingItemWidgets.Score].text = string.Format("{0:0.0}", _value);
        // The level is shown one higher than stored, so a stored 0 displays as 1 in the localized
        // "Lv" format.
        w.labels[(int) ItemWidgets.RankingItemWidgets.Level].text = string.Format(Language.Get("Lv"), _level + 1);
        w.labels[(int) ItemWidgets.RankingItemWidgets.Name].text = _name;

        // An empty key hides the highlight label; any other key shows the label and sets its text
        // from that key.
        if (_key == "")
        {
            w.objects[(int) ItemWidgets.RankingItemObjects.HighlightLabel].SetActive(false);
        }
        else
        {
            w.objects[(int) ItemWidgets.RankingItemObjects.HighlightLabel].SetActive(true);
            w.textMulti[(int) ItemWidgets.RankingItemTextMultis.HighlighLabel].SetKey(_key);
        }
    }

    bool displayAdv = true;

    void OnAdv()
    {
        displayAdv = true;

        selectorEnable[0].SetActive(true);
        selectorEnable[1].SetActive(false);
        selectorDisable[0].SetActive(false);
        selectorDisable[1].SetActive(true);

        for (int i = 0; i < tabLabels.Length; i++)
        {
            tabLabels[i].SetKey(Constant.tabAdvs[i]);
        }

        for (int i = 0; i < tabLabels2.Length; i++)
        {
            tabLabels2[i].SetKey(Constant.tabAdvs[i]);
        }

        DisplayItems(currentType, displayAdv);
        OnFetchImageFinished();
    }

    void DisplayItems(int _type, bool _isAdv)
    {
        List<Rank> ranks = Rank.Get(_type);

        if (ranks == null) return;

        // When true, ranks are shown in list order; when false, they are shown in reverse list
        // order.
        if (_isAdv)
        {
            for (int i = 0; i <= ranks.Count - 1; i++)
            {
                // A new row is added only when there is no row yet at this position; otherwise the
                // existing row is relabelled in place.
                if (items.Count <= i)
                {
                    // A value at or above this type's advBound highlights the row with the type's
                    // tabAdvs key; a lower value gets no highlight.
                    if (ranks[i].value >= Constant.advBound[_type])
                    {
                        AddItem(ranks[i].name, ranks[i].level, ranks[i].value, Constant.tabAdvs[_type], ranks[i].icon);
                    }
                    else
                    {
                        AddItem(ranks[i].name, ranks[i].level, ranks[i].value, string.Empty, ranks[i].icon);
                    }
                }
                else
                {
                    if (ranks[i].value >= Constant.advBound[_type])
                    {
                        AssignValueHelper((GameObject) items[i], i + 1, ranks[i].name, ranks[i].level, ranks[i].value, Constant.tabAdvs[_type]);
                        iconOfItems[i] = ranks[i].icon;
                    }
                    else
                    {
                        AssignValueHelper((GameObject) items[i], i + 1, ranks[i].name, ranks[i].level, ranks[i].value, string.Empty);
                        iconOfItems[i] = ranks[i].icon;
                    }
                }
            }
        }
        else
        {
            int index = 0;
            // index counts displayed rows while i walks the ranks backwards. With 5 ranks, i = 4
            // fills row 0 and is labelled rank 1.
            for (int i = ranks.Count - 1; i >= 0; i--)
            {
                if (items.Count <= index)
                {
                    if (ranks[i].value >= Constant.advBound[_type])
                    {
                        AddItem(ranks[i].name, ranks[i].level, ranks[i].value, Constant.tabAdvs[_type], ranks[i].icon);
                    }
                    else
                    {
                        AddItem(ranks[i].name, ranks[i].level, ranks[i].value, string.Empty, ranks[i].icon);
                    }
                }
                else
                {
                    if (ranks[i].value >= Constant.advBound[_type])
                    {
                        AssignValueHelper((GameObject) items[index], ranks.Count - i, ranks[i].name, ranks[i].level, ranks[i].value, Constant.tabAdvs[_type]);
                        iconOfItems[index] = ranks[i].icon;
                    }
                    else
                    {
                        AssignValueHelper((GameObject) items[index], ranks.Count - i, ranks[i].name, ranks[i].level, ranks[i].value, string.Empty);
                        iconOfItems[index] = ranks[i].icon;
                    }
                }
                index++;
            }
        }
    }

    void OnRankingChange(int _type)
    {
        currentType = _type;
        DisplayItems(currentType, displayAdv);
        // Redrawing can give rows different icon keys, so materials are applied again straight
        // away.
        OnFetchImageFinished();
    }

    void OnHelp()
    {
        help.SetActive(true);
        // The list's view camera object is hidden while help is open, and OnHelpClose turns it
        // back on.
        draggableCamera.gameObject.SetActive(false);
    }

    void OnHelpClose()
    {
        help.SetActive(false);
        draggableCamera.gameObject.SetActive(true);
    }

    void OnFetchImageFinished()
    {
        Debug.Log("OnFetchImageFinished");
        for (int i = 0; i < items.Count; i++)
        {
            UIWidgets w = ((GameObject) items[i]).GetComponent<UIWidgets>();
            // A missing key makes the Hashtable return null, so such rows fall back to the
            // "default" material.
            if (iconMaterials[iconOfItems[i]] != null)
            {
                w.textures[0].material = (Material)iconMaterials[iconOfItems[i]];
            }
            else
            {
                w.textures[0].material = (Material)iconMaterials["default"];
            }
        }
    }
}
