/*
 * Makes this renderer shadow the guiDisplay object each frame, copying its scale, offset position
 * and texture tiling while it is active, and hiding itself otherwise.
 */
using UnityEngine;

public class GUIShadow : MonoBehaviour
{
	public GameObject guiDisplay;

	protected Renderer myRenderer;
	protected Material guiMaterial;
	protected Vector3 offsetPos;

	void Start()
	{
		myRenderer = GetComponent<Renderer>();
		guiMaterial = guiDisplay.GetComponent<Renderer>().material;
		// The starting local position becomes a fixed offset added to guiDisplay's local position
		// each frame.
		offsetPos = transform.localPosition;
	}
		
	void Update()
	{
		if(guiDisplay.activeSelf)
		{
			myRenderer.enabled = true;
			transform.localScale = guiDisplay.transform.localScale;
			transform.localPosition = guiDisplay.transform.localPosition + offsetPos;
			myRenderer.material.mainTextureScale = guiMaterial.mainTextureScale;
			myRenderer.material.mainTextureOffset = guiMaterial.mainTextureOffset;
		}
		else
		{
			myRenderer.enabled = false;
		}
	}
}
