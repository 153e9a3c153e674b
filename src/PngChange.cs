/*
 * Pages through the saved artworks of the model being painted and manages their favourite marks.
 * On enable it starts LoadRes.GetHistoryList for spriteMake.modleName. After a short wait it shows
 * the count and the favourite state of the artwork at nowPng, an index into
 * LoadRes.instance.HistoryList. ChangeNextPng and ChangeBeforePng step backward and forward with
 * wrap-around, skip non-favourites when onlyFavorite is set, and hand each texture to spriteMake.
 * Favourite changes and deletions go through LoadRes, which renames or removes the files;
 * nowFavoriteCount is then recounted from the texture names.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 设置作画切换时用到
/// </summary>
public class PngChange : MonoBehaviour
{
    public SpriteMake spriteMake;
    public Sprite favorite;
    public Sprite unFavorite;
    public Toggle favoriteToggle;
    public Image chack;
    public Text curPng;
    public Text allPng;
    public Text setFavorite;
    public Text chanelFavorite;
    public Image favoriteButton;
    bool onlyFavorite = false;
    /// <summary>
    /// Number of textures whose name holds "_favorite", refreshed by GetFavoriteCount.
    /// Favourite-only stepping relies on it being above zero to have a texture to stop at.
    /// </summary>
    int nowFavoriteCount;
    void OnEnable()
    {
        //图片加载功能相应的图片 并填充到对应的图片格子
        StartCoroutine(LoadRes.instance.GetHistoryList(spriteMake.modleName));
        // nowPng is not reset on enable, so the view resumes at the last index; the label shows it
        // counted from 1.
        curPng.text = (nowPng + 1).ToString();
        StartCoroutine(GetPngsCount());
    }
    int nowPng = 0;
    IEnumerator GetPngsCount()
    {

        // Waits 0.2 s for GetHistoryList to fill the list; the labels are set only if nowPng falls
        // inside the list by then.
        yield return new WaitForSeconds(.2f);
        if (LoadRes.instance.HistoryList != null)
            if(nowPng < LoadRes.instance.HistoryList.Count)
        {
            if (LoadRes.instance.HistoryList[nowPng].name.Contains("_favorite"))
            {
                favoriteButton.sprite = favorite;
                setFavorite.gameObject.SetActive(true);
                chanelFavorite.gameObject.SetActive(false);

            }
            else
            {
                favoriteButton.sprite = unFavorite;
                setFavorite.gameObject.SetActive(false);
                chanelFavorite.gameObject.SetActive(true);

            }

           
            allPng.text = LoadRes.instance.HistoryList.Count.ToString();
            GetFavoriteCount();
        }

    }

    public void SavePhotoAlbum()
    {
    }

    public void ChanelFavorite()
    {
        LoadRes.instance.ChanelFavorite(spriteMake.modleName, LoadRes.instance.HistoryList[nowPng]);
        // The state is read back from the texture name after the rename. Since the name changes
        // only when the rename succeeds, the buttons match the file on disk.
        if (LoadRes.instance.HistoryList[nowPng].name.Contains("_favorite"))
        {
            favoriteButton.sprite = favorite;
            setFavorite.gameObject.SetActive(true);
            chanelFavorite.gameObject.SetActive(false);

        }
        else
        {
            favoriteButton.sprite = unFavorite;
            setFavorite.gameObject.SetActive(false);
            chanelFavorite.gameObject.SetActive(true);

        }
        GetFavoriteCount();
    }
    /// <summary>
    /// Steps backwards with wrap-around, e.g. from 0 to Count-1. In favourite-only mode it calls
    /// itself until it lands on a favourite: with [a, b_favorite, c] and nowPng 0, it moves to 2,
    /// then to 1, and shows b_favorite.
    /// </summary>
    public void ChangeNextPng()
    {
        if (nowPng - 1 >= 0)
        {
            nowPng--;
        }
        else
        {
            nowPng = LoadRes.instance.HistoryList.Count - 1;
        }
        if (onlyFavorite)
        {
            if (LoadRes.instance.HistoryList[nowPng].name.Contains("_favorite"))
            {
                spriteMake.ChangePng(LoadRes.instance.HistoryList[nowPng]);

            }
            else
            {
                if (nowFavoriteCount > 0)
                {
                    ChangeNextPng();
                    return;
                }
                // With no favourites left, undoes the step (and its wrap) and stays put.
                nowPng = (nowPng + 1) % LoadRes.instance.HistoryList.Count;
                return;
            }

        }
        else
        {
            spriteMake.ChangePng(LoadRes.instance.HistoryList[nowPng]);
        }
        if (LoadRes.instance.HistoryList[nowPng].name.Contains("_favorite"))
        {
            favoriteButton.sprite = favorite;
            setFavorite.gameObject.SetActive(true);
            chanelFavorite.gameObject.SetActive(false);
        }
        else
        {
            favoriteButton.sprite = unFavorite;
            setFavorite.gameObject.SetActive(false);
            chanelFavorite.gameObject.SetActive(true);

        }
        curPng.text = (nowPng + 1).ToString();
    }
    void GetFavoriteCount()
    {
        // Recounted from the names, because SetFavorite and ChanelFavorite change only the texture
        // names.
        nowFavoriteCount = 0;
        foreach (var tmp in LoadRes.instance.HistoryList)
        {
            if (tmp.name.Contains("_favorite"))
            {
                nowFavoriteCount++;
            }
        }
        // With no favourites, the toggle is disabled and favourite-only mode is switched off,
        // since stepping would have nothing to stop at.
        if (nowFavoriteCount == 0)
        {
            if (favoriteToggle != null)
            {
                favoriteToggle.interactable = false;
            }
            chack.enabled = false;
            onlyFavorite = false;
        }
        else
        {
            if (favoriteToggle != null)
            {
                favoriteToggle.interactable = true;
            }
        }
        allPng.text = LoadRes.instance.HistoryList.Count.ToString();


    }
    public void OnlyFavorite(Toggle toggle)
    {
        onlyFavorite = toggle.isOn;
        chack.enabled = onlyFavorite;
        // The toggle is stored so GetFavoriteCount can disable it later. If the current artwork is
        // not a favourite and a favourite exists, the view moves to one at once.
        favoriteToggle = toggle;
        if (!LoadRes.instance.HistoryList[nowPng].name.Contains("_favorite"))
        {
            if (nowFavoriteCount > 0)
            {
                ChangeNextPng();
            }
        }

    }
    public void SetFavorite()
    {
        // The buttons are switched first, then the rename runs, and GetFavoriteCount recounts from
        // the names it produced.
        if (LoadRes.instance.HistoryList[nowPng].name.Contains("_favorite"))
        {
            favoriteButton.sprite = unFavorite;
            setFavorite.gameObject.SetActive(false);
            chanelFavorite.gameObject.SetActive(true);
            ChanelFavorite();
        }
        else
        {
            favoriteButton.sprite = favorite;
            setFavorite.gameObject.SetActive(true);
            chanelFavorite.gameObject.SetActive(false);

            LoadRes.instance.SetFavorite(spriteMake.modleName, LoadRes.instance.HistoryList[nowPng]);
        }
        GetFavoriteCount();
        // In favourite-only mode, an artwork that has just lost its mark is left for the previous
        // favourite.
        if (!LoadRes.instance.HistoryList[nowPng].name.Contains("_favorite"))
        {if(nowFavoriteCount>0 && onlyFavorite)
            {
                ChangeNextPng();
            }
        }
    }

    public void ClearThisTexture()
    {
        // true means the last artwork was deleted along with its folder, so spriteMake goes back
        // to BEGINING_3. false recounts and steps back: deleting index 1 of [a, b, c] leaves [a,
        // c] and shows a at index 0.
        Action<bool> action = (bool clearAll) =>
          {
              if (clearAll)
              {
                  foreach (var tmp in ModleMaker.instances)
                  {
                      spriteMake.SetActivity(UI_Type.MakeSpriteMode.BEGINING_3);
                  }
              }
              else
              {
                  GetFavoriteCount();
                  ChangeNextPng();
              }
          };

        // ClearPng removes the texture from HistoryList itself, so the callback sees the shortened
        // list.
        StartCoroutine(
        LoadRes.instance.ClearPng(spriteMake.modleName, LoadRes.instance.HistoryList[nowPng], action));
        
    }
    /// <summary>
    /// Steps forward with wrap-around from Count-1 to 0, mirroring ChangeNextPng, including the
    /// favourite-only recursion.
    /// </summary>
    public void ChangeBeforePng()
    {
        if (nowPng + 1 < LoadRes.instance.HistoryList.Count)
        {
            nowPng++;
        }
        else
        {
            nowPng = 0;
        }
        if (onlyFavorite)
        {
            if (LoadRes.instance.HistoryList[nowPng].name.Contains("_favorite"))
            {
                spriteMake.ChangePng(LoadRes.instance.HistoryList[nowPng]);

            }
            else
            {
                if (nowFavoriteCount > 0)
                {
                    ChangeBeforePng();
                    return;
                }
                // With no favourites, this undoes the step: with Count 3, a wrap to 0 goes back to
                // (0 + 3 - 1) % 3 = 2.
                nowPng = (nowPng + LoadRes.instance.HistoryList.Count - 1) % LoadRes.instance.HistoryList.Count;
                return;
            }
        }
        else
        {
            spriteMake.ChangePng(LoadRes.instance.HistoryList[nowPng]);
        }
        
        if (LoadRes.instance.HistoryList[nowPng].name.Contains("_favorite"))
        {
            favoriteButton.sprite = favorite;
            setFavorite.gameObject.SetActive(true);
            chanelFavorite.gameObject.SetActive(false);
        }
        else
        {
            favoriteButton.sprite = unFavorite;
            setFavorite.gameObject.SetActive(false);
            chanelFavorite.gameObject.SetActive(true);

        }
        curPng.text = (nowPng + 1).ToString();

    }
    private void OnDisable()
    {
        // Clearing the list on disable makes the next OnEnable reload it from disk; nowPng is
        // kept.
        LoadRes.instance.DistortyHistoryList();
    }
}
