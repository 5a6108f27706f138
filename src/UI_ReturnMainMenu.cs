using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_ReturnMainMenu : MonoBehaviour
{
    /// <summary>
    /// Unloads the reading scene (or, when it was loaded in single mode and is the only scene,
    /// loads the start scene in its place) and turns off touch-to-mouse simulation.
    /// </summary>
    public void ReturnMainMenu()
    {
        if (SceneManager.sceneCount == 1)
            SceneManager.LoadSceneAsync(0);
        else
            SceneManager.UnloadSceneAsync("ReadBookScene", UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
        Input.simulateMouseWithTouches = false;
        new ParentControler.ParentControler()._EndPlay();
    }
}
