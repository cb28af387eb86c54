/*
 * Holds one attribute row's label and value texts, which CardWindow.SetUIattribute fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardWindowAttribute : MonoBehaviour
{
    public Text valueText;
    public Text nameText;
}
