using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List of the asset bundles a build loads. This build ships all its data inside,
/// so the database AppManager hands out holds no bundles.
/// </summary>
public class AssetBundlesDatabase : ScriptableObject
{
	[System.Serializable]
	public class BundleData
	{
	}

	public List<BundleData> _bundles = new List<BundleData>();

	public List<BundleData> Bundles
	{
		get { return _bundles; }
	}
}
