/*
 * Orients one degree marker and chooses its look: horizontal markers turn about the Y axis and
 * show only their horizontal images, others turn about X and show the vertical ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PivotDegree : MonoBehaviour
{
	[SerializeField] private Text text;
	[SerializeField] private List<GameObject> verticalImage, horizontalImage;

	public void InitPivot(bool isHorizontal, float degree)
	{
		if (isHorizontal)
		{
			transform.localRotation = Quaternion.Euler(new Vector3(0, degree, 0));
		}
		else
		{
			transform.localRotation = Quaternion.Euler(new Vector3(degree, 0, 0));
		}

		for (int i = 0; i < verticalImage.Count; i++)
		{
			verticalImage[i].SetActive(!isHorizontal);
		}

		for (int i = 0; i < horizontalImage.Count; i++)
		{
			horizontalImage[i].SetActive(isHorizontal);
		}

		// f0 rounds to a whole number, so -30 shows "-30".
		text.text = degree.ToString("f0");
	}
}
