using Match3Engine.NewFUE;
using UnityEngine;

/// <summary>
/// Loads assets that the game downloads in bundles. Bundles are downloads that can't be had here, so each
/// asset is read from Resources: a settings file under its path, a bundle's asset under bundle/name.
/// </summary>
public class AssetBundlesLoader : MonoSingleton<AssetBundlesLoader>
{
    public TextAsset GetSettingsXMLAsset(string bundle, string variant, string path)
    {
        return Resources.Load<TextAsset>(path);
    }

    public T GetBundleAssetByName<T>(string bundle, string asset, bool cache) where T : Object
    {
        return Resources.Load<T>(bundle + "/" + asset);
    }

    public T GetResourceAsset<T>(string bundle, string folder, string name, string ext, bool cache) where T : Object
    {
        return Resources.Load<T>(bundle + "/" + folder + "/" + name);
    }

    /// <summary>The tutorials' settings file; with none, no level has a tutorial.</summary>
    public FUESettings GetFUESettings(string bundle, string assetName)
    {
        var asset = Resources.Load<TextAsset>(assetName);
        return asset ? new LevelLoaderXML(new System.IO.MemoryStream(asset.bytes)).Load<FUESettings>() : ScriptableObject.CreateInstance<FUESettings>();
    }
}
