/*
 * Recolours the frame and floor materials, so every renderer using those material assets changes
 * together.
 */
using UnityEngine;

public class PlatformController : MonoBehaviour {

	public Material cerceveMat;
	public Material zeminMat;
	public static PlatformController instance;

	void Awake()
	{
		instance = this;
	}

	public void ChangeColors (Color cerceveColor,Color zeminColor) {

		cerceveMat.color = cerceveColor;
		zeminMat.color = zeminColor;

	}



}
