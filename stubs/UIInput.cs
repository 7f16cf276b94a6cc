// Stand-in of NGUI's UIInput (a text field): holds the text the player typed.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public string text = "";
}
