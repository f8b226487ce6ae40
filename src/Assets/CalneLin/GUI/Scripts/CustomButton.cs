/*
 * A selectable menu button that holds its label object and the action it runs, plus a three-way
 * state that the setters switch between.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CustomButton : Selectable
{
	public enum State
	{
		Normal,
		Highlighted,
		Pressed
	}

	public State buttonState;
	public GameObject text;
	public UnityEvent action;

	public void SetNormalState()
	{
		buttonState = State.Normal;
	}

	public void SetHighlightedState()
	{
		buttonState = State.Highlighted;
	}

	public void SetPressedState()
	{
		buttonState = State.Pressed;
	}
}
