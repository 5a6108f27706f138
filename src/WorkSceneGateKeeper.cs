using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Evnero.Book;



public class WorkSceneGateKeeper : MonoBehaviour
{

    public Text textShower_;

    public void Awake()
    {

        // Registering in Awake means BookManager holds this gatekeeper before any Start method
        // runs.
        BookManager.GetInstance().InitWhenWorkSceneLoad(this);
    }

    public void ChangeCurrentPageShowText(string s)
    {
        textShower_.text = s;
    }
    // Use this for initialization
    void Start()
    {
        

    }

    // Update is called once per frame
    void Update()
    {

    }


  }
