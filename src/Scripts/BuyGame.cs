/*
 * Keeps a static handle to this object's first child as a purchase panel that other scripts show
 * or hide through static calls, while BuyGameFunc forwards to the ad manager.
 */
using UnityEngine;

public class BuyGame : MonoBehaviour
{
    public static GameObject buyBoard;
    void Start()
    {
        // Assigned in Start, so show or close calls made before then find null and do nothing.
        buyBoard= transform.GetChild(0).gameObject;
    }

    public void BuyGameFunc()
    {
        AdManager.Instance.NeedBuyGame() ;
    }
    public static void ShowBuyBoard()
    {
        if (buyBoard!=null)
        {
            buyBoard.SetActive(true);
        }
    }
    public static void CloseBuyBoard()
    {
        if (buyBoard != null)
        {
            buyBoard.SetActive(false);
        }
    }
}
