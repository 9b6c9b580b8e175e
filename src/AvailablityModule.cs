using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Opening days of the entries, from the "availability" object of their content:
/// { "yyyy-MM-dd": "Open" | "Close" | "Unknown", ... }.
/// </summary>
public class AvailablityModule : MonoBehaviour
{
	public enum Status { Open, Close, Unknown }

	public class AvailableInfos
	{
		public Dictionary<string, Status> statusByDate = new Dictionary<string, Status>();
	}

	/// <summary>
	/// Null when the node's content has no availability.
	/// </summary>
	public AvailableInfos GetAvailablity(DataNode pNode)
	{
		JSONNode lDates = pNode.ContentNode["availability"];
		if (lDates == null)
		{
			return null;
		}
		AvailableInfos lInfos = new AvailableInfos();
		foreach (string lDate in lDates.Keys)
		{
			lInfos.statusByDate[lDate] = Enum.Parse<Status>(lDates[lDate]);
		}
		return lInfos;
	}

	/// <summary>
	/// Whether the root of the node, following Parent, has an availability entry.
	/// </summary>
	public bool FatherHaveAvailbity(DataNode pNode)
	{
		while (pNode.Parent != null)
		{
			pNode = pNode.Parent;
		}
		return pNode.ContentNode["availability"] != null;
	}
}
