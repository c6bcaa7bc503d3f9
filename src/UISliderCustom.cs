/*
 * Steps the attached Slider up or down by 0.1, for button-driven slider control.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISliderCustom : MonoBehaviour {

    float increment = 0.1f;

	public void Increase()
    {
        GetComponent<Slider>().value += increment;
    }

    public void Decrease()
    {
        GetComponent<Slider>().value -= increment;
    }
}
