/*
 * Labels a UI Text with "v." followed by the application version.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextVersioning : MonoBehaviour
{
	public Text text;

	private void Start()
	{
		text.text = "v." + Application.version;
	}
}
