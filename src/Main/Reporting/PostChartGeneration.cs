/*
 * Hides the chart's DataRect child and scrolls the parent ScrollRect to its right end, each behind
 * its own serialized switch. It runs once from Awake and again whenever a chart is regenerated;
 * once hiding is enabled, Update re-hides the DataRect every frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Reporting
{
	public class PostChartGeneration : MonoBehaviour
	{
		[SerializeField] bool _enableDataRectDeactivation;
		[SerializeField] bool _enableScrollTillEnd;

		/// <summary>
		/// Set only when hiding is enabled and never cleared, so per-frame hiding continues for the
		/// component's lifetime.
		/// </summary>
		private bool _disableDrawRect = false;
		private GameObject _dataRectObject;

		private void Awake()
		{
			PostGenerationDelay();
		}

		public void PostGenerationDelay()
		{
			if (_enableDataRectDeactivation)
			{
				_disableDrawRect = true;
				DrawRectDisabler();
			}
			if (_enableScrollTillEnd)
			{
				ScrollChartTillEnd();
			}
		}

		private void Update()
		{
			DrawRectDisabler();
		}

		private void DrawRectDisabler()
		{
			if (_disableDrawRect)
			{
				if (_dataRectObject == null || _dataRectObject.activeSelf)
				{
					// The DataRect is looked up lazily under the first child, because that child
					// may not exist yet when Awake runs.
					if (_dataRectObject == null && transform.childCount > 0)
						_dataRectObject = transform.GetChild(0).Find("DataRect").gameObject;
					if (_dataRectObject != null && _dataRectObject.activeSelf)
						_dataRectObject.SetActive(false);
				}
			}
		}

		private void ScrollChartTillEnd()
		{
			var scrollRect = transform.parent.GetComponent<ScrollRect>();
			if (scrollRect != null)
			{
				// A value of 1 is the right edge of a horizontal ScrollRect, where the newest
				// categories sit.
				scrollRect.horizontalNormalizedPosition = 1f;
			}
		}
	}
}
