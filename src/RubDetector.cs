/*
 * Fires OnRubTriggered when the first touch enters rubZone a set number of times before every
 * finger is lifted. Each frame it records whether that touch is inside the zone.
 */
using UnityEngine;
using UnityEngine.Events;

public class RubDetector : MonoBehaviour
{
	public int RubsCountForTrigger = 5;

	public RectTransform rubZone;

	public UnityEvent OnRubTriggered;

	private bool rubInProgress;

	private bool touched;

	private int touchesCount;

	public void Update()
	{
		rubInProgress = Input.touchCount > 0;
		if (rubInProgress)
		{
			Touch touch = Input.touches[0];
			bool inside = RectTransformUtility.RectangleContainsScreenPoint(rubZone, touch.position);
			// True only on a frame where the touch crosses the zone edge; entering counts, leaving
			// just updates touched.
			if ((inside && !touched) || (!inside && touched))
			{
				if (inside && !touched)
				{
					touchesCount++;
					// With 5, the fifth entry fires, once until every finger is lifted.
					if (touchesCount == RubsCountForTrigger)
					{
						if (OnRubTriggered != null)
						{
							OnRubTriggered.Invoke();
						}
						rubInProgress = false;
					}
				}
				touched = inside;
			}
		}
		else
		{
			// Lifting every finger starts the count over.
			touched = false;
			touchesCount = 0;
		}
	}
}
