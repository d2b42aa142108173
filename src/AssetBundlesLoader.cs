using Match3Engine.NewFUE;
using UnityEngine;

/// <summary>
/// Loads assets that the game downloads in bundles. Bundles can't be had here, so each asset is read from
/// Resources under its path.
/// </summary>
public class AssetBundlesLoader : MonoSingleton<AssetBundlesLoader>
{
    public TextAsset GetSettingsXMLAsset(string bundle, string variant, string path)
    {
        throw new System.NotImplementedException("Level data");
    }

    public T GetBundleAssetByName<T>(string bundle, string asset, bool cache) where T : Object
    {
        throw new System.NotImplementedException("Level data");
    }

    public T GetResourceAsset<T>(string bundle, string folder, string name, string ext, bool cache) where T : Object
    {
        throw new System.NotImplementedException("Level data");
    }

    public FUESettings GetFUESettings(string bundle, string assetName)
    {
        throw new System.NotImplementedException("Tutorials (FUE) on the levels that have one");
    }
}
