/*
 * Manual check of PatRecApi. Start registers an IUnityProvider built on this component in the IoC
 * container. DoTest then fires the info, country/language and recognition requests against the
 * configured server without waiting between them, and logs each result or exception.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.PatRec;
using TinyIoC;
using UnityEngine;

// Testscript is not in testfolder, because of dependencies
public class ApiTest : MonoBehaviour
{
    /// <summary>
    /// Base path that each PatRecApi call prepends to its endpoint path; a setting of the scene.
    /// </summary>
    [SerializeField]
    private string serverAddr = "http://recognition-server.example:3000";

    [SerializeField]
    private Texture2D image;
    
    public string abc;
    
	// Use this for initialization
	void Start ()
	{
        // Registration has to happen before DoTest, because each PatRecApi call rejects when no
        // IUnityProvider can be resolved.
        IoCContainer.Initialize(iocc =>
        {
            var unityProvider = UnityProvider.Create(this);
            iocc.Register<IUnityProvider>(unityProvider); 
        });
        
	    DoTest();
	}

    private void DoTest()
    {
        PatRecApi.GetServerInfo(serverAddr).Then(data =>
        {
            Debug.LogWarning("result:" + data.minAppVersion + "/" + data.upgradeURL);
            return data;
        }).Catch(ex =>
        {
            Debug.LogError("ex:" + ex);
        });

        PatRecApi.GetCountriesLanguages(serverAddr, "pocket").Then(data =>
        {
            // Logs only the first entry's country.
            Debug.LogWarning("result:" + data[0].country);
            return data;
        }).Catch(ex =>
        {
            Debug.LogError("ex:" + ex);
        });

        // Only these five options are set; the rest stay null and are left out of the form.
        RecognitionOptions options = new RecognitionOptions();
        options.usecase = "pocket-assistant";
        options.country = "US";
        options.lang = "en";
        options.assettype = "print";
        options.phase = "phase1"; 
            
        // The texture is sent as PNG bytes, matching the image/png part that DoRecognition
        // declares.
        PatRecApi.DoRecognition(serverAddr, image.EncodeToPNG(), options).Then(data =>
        {
            Debug.LogWarning("result:" + data.results[0].previewUrl);
            return data;
        }).Catch(ex =>
        {
            Debug.LogError("ex:" + ex);
        });
    }
}
