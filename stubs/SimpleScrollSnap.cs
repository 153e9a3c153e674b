// Stand-in for the Simple Scroll-Snap asset (not the asset): makes one picker cell per item from
// its cell prefab and centres a panel on request.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SimpleScrollSnap : MonoBehaviour
{
    public Vector2 size;

    public List<string> itemName;

    public GameObject cellPrefab;

    public Transform content;

    public ToggleGroup toggleGroup;

    private List<Toggle> toggles = new List<Toggle>();

    void Start()
    {
        for (int i = 0; i < itemName.Count; i++)
        {
            GameObject cell = Instantiate(cellPrefab, content);
            cell.name = itemName[i];
            cell.transform.localPosition = new Vector3(i * size.x, 0, 0);
            Toggle toggle = cell.GetComponent<Toggle>();
            toggle.group = toggleGroup;
            toggles.Add(toggle);
            FileSelected fileSelected = cell.GetComponent<FileSelected>();
            fileSelected.myNumber = i;
            fileSelected.InitAnimation(itemName[i]);
        }
    }

    public void GoToPanel(int panelNumber)
    {
        content.localPosition = new Vector3(-panelNumber * size.x, content.localPosition.y, 0);
        toggles[panelNumber].isOn = true;
        MusicMgr.instance.SetScrollVolume();
    }
}
