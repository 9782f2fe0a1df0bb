/*
 * Serializable grid layout: a Grid reference plus five rows of boolean flags.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Games.Match3
{
	[Serializable]
	public class ArrayLayout
	{
		[Serializable]
		public struct RowData
		{
			public bool[] row;
		}

		public Grid grid;
		public RowData[] rows = new RowData[5];
	}
}
