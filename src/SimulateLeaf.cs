using UnityEngine;
using Evnero.Book;

public class SimulateLeaf : MonoBehaviour
{


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// References to the previous, current and next page objects, each with its own camera below.
    /// </summary>
    public GameObject prePage;
    public GameObject currPage;
    public GameObject nextPage;

    public Camera preCamera;
    public Camera currCamera;
    public Camera nextCamera;
    SceneGateKeeper sceneGateKeeper = new SceneGateKeeper();
}
