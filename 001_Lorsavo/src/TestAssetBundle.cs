/*
 * Loads an asset bundle by resource id in Awake, instantiates its first asset as a child and
 * disposes the bundle; setting isUpdate later unloads unused assets and requests the same bundle
 * again.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Repository;
using UnityEngine;

public class TestAssetBundle : MonoBehaviour
{

    [SerializeField]
    string resourceId;

    [Inject]
    protected IRepository repository;


    private AssetBundle assetBundle;

    public bool isUpdate;
    void Awake()
    {
        IoCContainer.Instance.BuildUp(this);
        Debug.Log("LoadAssetBundle: " + resourceId);
        repository.LoadAssetBundle(resourceId).OnResolved(assetBundle =>
        {

            Debug.Log("LoadAssetBundle-1");
            GameObject go = Instantiate(assetBundle.GetFirstAsset()) as GameObject;
            assetBundle.Dispose();
            // Passing false keeps the instance's local position, rotation and scale, placing it
            // relative to this object.
            go.transform.SetParent(transform, false);
        });
    }

    void Update()
    {
        if (this.isUpdate)
        {
            this.isUpdate = false;
           Resources.UnloadUnusedAssets();
            Debug.Log("Load");
            repository.LoadAssetBundle(resourceId).OnResolved(assetBundle =>
            {
            });
        }
    }
}
