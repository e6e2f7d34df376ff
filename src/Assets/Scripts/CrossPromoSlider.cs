/*
 * Cycles promo sprites through two slider images. Once the promos load, image 0 shows the first
 * game. If there are at least two games, image 1 shows the next one and the animator starts
 * swapping. Each OnSwap call moves image 1's sprite to image 0 and loads the following game into
 * image 1, wrapping at the end of the list.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class CrossPromoSlider : MonoBehaviour
{

    public GameObject loadingAnimation;
    public Image[] sliderImages;

    private List<CrossPromoGame> m_crossPromoGames;
    private int m_currentGame = 0;


    void Start()
    {
        StartCoroutine(IsCrossPromoReady(() =>
        {
            m_crossPromoGames = Advertising.Instance.GetCrossPromoGames();
            loadingAnimation.SetActive(false);

            sliderImages[0].sprite = m_crossPromoGames[m_currentGame].sprite;

            if (m_crossPromoGames.Count > 1)
            {
                sliderImages[1].sprite = m_crossPromoGames[m_currentGame + 1].sprite;
                GetComponent<Animator>().SetTrigger("start_swapping");
            }
        }));
    }

    public static IEnumerator IsCrossPromoReady(OnCallback _completeCallback)
    {
        while (!Advertising.Instance.IsCrossPromoLoaded())
        {
            yield return null;
        }
        _completeCallback();
    }

    public void OnSwap()
    {
        sliderImages[0].sprite = sliderImages[1].sprite;
        // Example with 3 games and m_currentGame at 1: it becomes 2, and since 2 + 1 >= 3, image 1
        // wraps to game 0.
        m_currentGame = (m_currentGame + 1 >= m_crossPromoGames.Count) ? 0 : m_currentGame + 1;
        sliderImages[1].sprite = (m_currentGame + 1 >= m_crossPromoGames.Count) ? m_crossPromoGames[0].sprite : m_crossPromoGames[m_currentGame + 1].sprite;
    }

}
