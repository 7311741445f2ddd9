/*
 * Each frame, sets this object's UI Image material from its GameObject name: friend, enemy, shield
 * and kill map to hitmarkers slots 0 to 3, and any other name leaves the material unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class hitmarker : MonoBehaviour {

    /// <summary>
    /// Needs four materials in that order; the Image is looked up again on every frame that a name
    /// matches.
    /// </summary>
    public Material[] hitmarkers = new Material[4] ;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if (this.gameObject.name == "friend") {
            Image rightHitmarker = this.gameObject.GetComponent<Image>();
            
            rightHitmarker.material = hitmarkers[0];
        }
		if (this.gameObject.name == "enemy")
        {
            Image rightHitmarker = this.gameObject.GetComponent<Image>();

            rightHitmarker.material = hitmarkers[1];
        }
        if (this.gameObject.name == "shield")
        {
            Image rightHitmarker = this.gameObject.GetComponent<Image>();

            rightHitmarker.material = hitmarkers[2];
        }
		if (this.gameObject.name == "kill")
        {
            Image rightHitmarker = this.gameObject.GetComponent<Image>();

            rightHitmarker.material = hitmarkers[3];
        }
    }
}
