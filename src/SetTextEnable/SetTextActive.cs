/*
 * Flips the active state of the object held in g, and lets callers switch g between its two
 * inspector targets. Each frame, Update passes the name ChangeGameObjectActive to
 * SystemDefine.ExecuteMethod. Start stores g and g2 so the switch methods can restore them later.
 */
using UnityEngine;

namespace SetTextEnable
{
    public class SetTextActive : MonoBehaviour
    {
        public GameObject g;
        public GameObject g2;
        GameObject firstTarget;
        GameObject secondTarget;

        // Start is called before the first frame update
        void Start()
        {
            secondTarget = g2;
            firstTarget = g;
        }

        // Update is called once per frame
        void Update()
        {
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
            // Only g is reassigned here; g2 keeps its inspector value, so ChangegTog can still
            // return to the first target.
            g = secondTarget;
        }

        public void ChangegTog()
        {
            g = firstTarget;
        }
    }
}
