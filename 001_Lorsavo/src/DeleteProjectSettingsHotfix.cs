/*
 * Deletes project-settings.json from persistent data on the first launch and sets a PlayerPrefs
 * flag so this never repeats; every launch then loads the configured scene.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeleteProjectSettingsHotfix : MonoBehaviour
{
    // No Dependency to MGL-Core code here:
    private const string HOTFIX_FLAG = "HOTFIX_DEL_SETTINGS_APPLIED";

    [SerializeField]
    private string sceneName;

    private void Awake()
    {

        // The flag defaults to 0, so deletion runs once per install, until PlayerPrefs are
        // cleared.
        int hotfixFlag = PlayerPrefs.GetInt(HOTFIX_FLAG, 0);

        // Delete Project Settings if hotfix was not applied.
        if (hotfixFlag != 1)
        {
            string projectSettingsPath = Path.Combine(Application.persistentDataPath, "project-settings.json");
            
            Debug.LogFormat("Deleting {0}", projectSettingsPath);
            if (File.Exists(projectSettingsPath))
            {
                File.Delete(projectSettingsPath);
            }

            PlayerPrefs.SetInt(HOTFIX_FLAG, 1);
        }
        

        SceneManager.LoadScene(this.sceneName);
    }
}
