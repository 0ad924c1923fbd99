// Stand-in for NGUI's UILabel: a MonoBehaviour holding the text it shows.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = string.Empty;
}
