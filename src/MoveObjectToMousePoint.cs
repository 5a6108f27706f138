/*
 * Moves moveObj to the x and y of each left-click in world space. Its starting z is kept so its
 * depth never changes.
 */
using UnityEngine;

public class MoveObjectToMousePoint : MonoBehaviour
{
    [CustomLabelAttribute("需要移动的物体")]
    public GameObject moveObj;

    private float objZ;

    // Start is called before the first frame update
    void Start()
    {
        // A Page component is required on this object, and a warning is logged if the page allows
        // flipping by anything other than buttons.
        if (GetComponent<Evnero.Book.Page>().flipBookType != SystemDefine.FlipBookType.OnlyBtnFlipBook)
        {
            Debug.LogError("请将该页设置为仅支持按键翻页");
        }
        if (moveObj != null)
            objZ = moveObj.transform.position.z;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if(moveObj==null)
            {
                Debug.LogError("没有设置物体");
                return;
            }
            // Only x and y are used, since the z of the converted point is replaced by objZ.
            Vector3 posMouseToWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            moveObj.transform.position = new Vector3(posMouseToWorld.x, posMouseToWorld.y, objZ);
        }
    }
}
