using UnityEngine;

namespace SetTextEnable
{
    public class SetTextActive : MonoBehaviour
    {
        public GameObject g;
        public GameObject g2;
        /// <summary>
        /// Copies of the two targets taken at start, so the toggle target can be swapped back and
        /// forth later.
        /// </summary>
        GameObject gs1;
        GameObject gs2;

        // Start is called before the first frame update
        void Start()
        {
            gs2 = g2;
            gs1 = g;
        }

        // Update is called once per frame
        void Update()
        {
            // Asks to run the toggle by name every frame; the method name must stay
            // "ChangeGameObjectActive".
            SystemDefine.ExecuteMethod("ChangeGameObjectActive");
        }

        public void ChangeGameObjectActive()
        {
            if (g == null)
            {
                return;
            }
            if (g.activeSelf)
            {
                g.SetActive(false);
            }
            else
            {
                g.SetActive(true);
            }
        }

        public void ChangegTog2()
        {
            g = gs2;
        }

        public void ChangegTog()
        {
            g = gs1;
        }
    }
}
