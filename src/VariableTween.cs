using UnityEngine;
using System.Reflection;
using DG.Tweening;

/// <summary>
/// Tweens one float field or property of a component, named in the inspector, to endValue on
/// unscaled time, so it also runs while the game is paused.
/// </summary>
public class VariableTween : MonoBehaviour
{
	[Header("Variable")]
	public Component referenceComponent;
	public string variableName;

	[Header("Tween Settings")]
	public float endValue;
	public float duration = 1f;
	public float delay;
	public Ease easeType = Ease.Linear;

	[HideInInspector]
	public Tweener variableTweener;

	FieldInfo referenceFieldInfo;
	PropertyInfo referencePropertyInfo;

	/// <summary>
	/// Starts from the variable's value when the delay ends.
	/// </summary>
	public void Launch ()
	{
		referenceFieldInfo = referenceComponent.GetType ().GetField (variableName);
		referencePropertyInfo = referenceComponent.GetType ().GetProperty (variableName);
		variableTweener = DOTween.To (GetValue, SetValue, endValue, duration).SetEase (easeType).SetDelay (delay).SetUpdate (true);
	}

	/// <summary>
	/// Stops the tween where it is.
	/// </summary>
	public void StopTween ()
	{
		variableTweener.Kill (false);
	}

	float GetValue ()
	{
		if (referenceFieldInfo != null)
			return (float)referenceFieldInfo.GetValue (referenceComponent);
		return (float)referencePropertyInfo.GetValue (referenceComponent, null);
	}

	void SetValue (float value)
	{
		if (referenceFieldInfo != null)
			referenceFieldInfo.SetValue (referenceComponent, value);
		else
			referencePropertyInfo.SetValue (referenceComponent, value, null);
	}
}
