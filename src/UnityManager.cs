using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

/// <summary>
/// Shows the ads and loads the scenes
/// </summary>
public class UnityManager
{
    private static UnityManager activeUnityManager;

    /// <summary>
    /// The one instance, made on first use
    /// </summary>
    public static UnityManager GetActiveUnityManager
    {
        get
        {
            if (activeUnityManager == null)
            {
                activeUnityManager = new UnityManager();
            }
            return activeUnityManager;
        }
    }

    /// <summary>
    /// Shows one ad, if ads are on
    /// </summary>
    public void ForcePub()
    {
        if (GameStatus.showPub)
        {
            Advertisement.Show();
        }
    }

    public void LoadSceneMute(string scene)
    {
        SceneManager.LoadSceneAsync(scene);
    }
}
