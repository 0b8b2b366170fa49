/*
 * Raises TriggerWidget to depth 6 while this window is enabled and drops it to 4 when disabled.
 */
using UnityEngine;

public class ConfirmWindow : MonoBehaviour
{
    public UIWidget TriggerWidget;

	public void OnEnable()
	{
		TriggerWidget.depth = 6;
	}


	public void OnDisable()
	{
		TriggerWidget.depth = 4;
	}
}
