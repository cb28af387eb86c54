using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class RankUnit : MonoBehaviour {

    public string FBid;
    public Image RankIcon;
    public Image UserIcon;
    public Text NameText;
    /// <summary>
    /// RankingPage parses this text to sort the ranking, so it must hold an integer.
    /// </summary>
    public Text ScoreText;
    public Text LevelText;
    public Text RankText;

}
