/*
 * Every frame, in edit mode too, copies each entry's gradient into the color-over-lifetime color
 * of all that entry's particle systems, so an edited gradient recolors them at once.
 */
using UnityEngine;

[ExecuteInEditMode]
//用來替換特效的色票
public class particleColorChanger : MonoBehaviour {

	[System.Serializable]
	public class colorChange
	{
		public string Name;
		public ParticleSystem[] colored_ParticleSystem;
		public Gradient customer_Gradient;
	}

	public colorChange[] colorChangeList;

	void Update () 
	{
		for (int i = 0;i < colorChangeList.Length;i ++)
		{
			for (int x = 0;x < colorChangeList[i].colored_ParticleSystem.Length;x ++)
			{
				var col = colorChangeList[i].colored_ParticleSystem[x].colorOverLifetime;
				col.color = colorChangeList[i].customer_Gradient;
			}
		}

	}
}
