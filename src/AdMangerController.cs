/*
 * Component holding Android Java class and object handles and a float, with empty Unity callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdMangerController : MonoBehaviour
{
    AndroidJavaClass mAndroidJavaClass;
    AndroidJavaObject mAndroidJavaObject;

    float  mPoints;

    void Start()
    {
        
   }


    void Update()
    {

    }


	void OnGUI()
	{



	}

}
