using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_ReturnMainMenu : MonoBehaviour
{
    /// <summary>
    /// Unloads the reading scene and turns off touch-to-mouse simulation.
    /// </summary>
    public void ReturnMainMenu()
    {
        SceneManager.UnloadSceneAsync("ReadBookScene", UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
        Input.simulateMouseWithTouches = false;
        new ParentControler.ParentControler()._EndPlay();
    }
}
