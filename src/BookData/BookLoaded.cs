using UnityEngine.SceneManagement;
using UnityEngine;

namespace BookData
{
    /// <summary>
    /// Empty component with no behaviour yet.
    /// </summary>
    public class BookLoaded : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
