/*
 * Linear range remap: Remap(5,0,10,100,200) gives 5/10*100+100 = 150.
 */
using UnityEngine;

public static class MathHelp {

	public static float Remap (float value, float from1, float to1, float from2, float to2) {
		return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
	}
}
