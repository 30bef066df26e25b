/*
 * Builds degree markers from pooled objects at start: yaw markers every 10° from 0 to 180 and from
 * -10 to -170, then pitch markers every 10° from 10 to 90 and from -10 to -90, 54 in all. Each
 * marker is parented here, placed at the world origin, and oriented and labelled by PivotDegree.
 */
using UnityEngine;

public class DegreeGuide : MonoBehaviour
{
	[SerializeField] private ObjectPool degreePivotPool;
	private Transform degreePivotParent;

	private void Start()
	{
		degreePivotParent = transform;
		for (int i = 0; i < 19; i++)
		{
			GameObject go = degreePivotPool.GetObjectFromPool();
			go.transform.SetParent(degreePivotParent);
			go.transform.position = Vector3.zero;
			go.GetComponent<PivotDegree>().InitPivot(true, i * 10);
		}

		for (int i = 1; i < 18; i++)
		{
			GameObject go = degreePivotPool.GetObjectFromPool();
			go.transform.SetParent(degreePivotParent);
			go.transform.position = Vector3.zero;
			go.GetComponent<PivotDegree>().InitPivot(true, i * -10);
		}

		for (int i = 1; i < 10; i++)
		{
			GameObject go = degreePivotPool.GetObjectFromPool();
			go.transform.SetParent(degreePivotParent);
			go.transform.position = Vector3.zero;
			go.GetComponent<PivotDegree>().InitPivot(false, i * 10);
		}

		for (int i = 1; i < 10; i++)
		{
			GameObject go = degreePivotPool.GetObjectFromPool();
			go.transform.SetParent(degreePivotParent);
			go.transform.position = Vector3.zero;
			go.GetComponent<PivotDegree>().InitPivot(false, i * -10);
		}
	}
}
