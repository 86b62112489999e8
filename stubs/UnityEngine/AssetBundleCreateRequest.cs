// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; }

        public AssetBundle assetBundle { get; private set; }
    }
}
