using UnityEngine;

/// <summary>
/// Loads an asset by its full path ("Assets/App/..."). It is in the global namespace because
/// some callers import no AFramework namespace.
/// </summary>
public static class ResourceManager
{
    /// <summary>
    /// Null for an empty path or an asset that is missing.
    /// </summary>
    public static T Load<T>(string path) where T : Object
    {
        if (string.IsNullOrEmpty(path))
            return null;
        return AssetLoader.Load(path, typeof(T)) as T;
    }
}
