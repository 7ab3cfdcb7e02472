/*
 * Binds one slider and one integer input field to the dimension named by type on the object
 * PropertyManage currently holds. When PropertyManage raises its event, OnPropertyManageChange
 * picks the slider's upper bound from the kind of object selected, and LargeValue loads the scaled
 * value into both controls. User edits flow back through NarrowValue, which undoes the scale, into
 * PropertyManage.AssignmentValue. isListen stays false while the controls are filled from code, so
 * those assignments are not sent back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIThingRange : MonoBehaviour {

	public PropertyManage propertyManage = null;
	private Slider slider;
	private InputField inputField;
	/// <summary>
	/// Starts false, so control changes before the first property event are ignored.
	/// </summary>
	private bool isListen = false;

	public ValueType type;
	public float minValue;
	public float maxValue;

	private GameObject maskObj;

	/// <summary>
	/// InitData runs before subscribing because OnPropertyManageChange uses the slider and field it
	/// looks up.
	/// </summary>
	void Awake () {
		InitData ();
		propertyManage.onPropertyEvent.AddListener (OnPropertyManageChange);
	}

	void Start () { }

	void Update () { }

	void OnDestroy () {
		slider.onValueChanged.RemoveListener (OnSliderChangeClick);
		inputField.onEndEdit.RemoveListener (OnInputFieldChangeClick);
		propertyManage.onPropertyEvent.RemoveListener (OnPropertyManageChange);
	}

	/// <summary>
	/// Clearing listeners first leaves each control with only this component's handler; the
	/// slider.value assignment here is ignored because isListen is still false.
	/// </summary>
	private void InitData () {
		slider = transform.Find ("Node/Slider").GetComponent<Slider>();
		slider.onValueChanged.RemoveAllListeners ();
		slider.onValueChanged.AddListener (OnSliderChangeClick);
		slider.value = 0;

		inputField = transform.Find ("Node/InputField").GetComponent<InputField> ();
		inputField.contentType = InputField.ContentType.IntegerNumber;
		inputField.onEndEdit.RemoveAllListeners ();
		inputField.onEndEdit.AddListener (OnInputFieldChangeClick);
		inputField.text = "0";

		slider.minValue = minValue;
		slider.maxValue = maxValue;
	}

	/// <summary>
	/// Looks up Node/Mask on each call, showing it when disable is true and hiding it otherwise.
	/// </summary>
	public void IsDisable (bool disable = false) {
		maskObj = transform.Find ("Node/Mask").gameObject;
		if (disable) {
			maskObj.SetActive (true);
		} else {
			maskObj.SetActive (false);
		}
	}

	/// <summary>
	/// A door is scaled with the PointLineManage factor, and its Height is capped by the door's own
	/// limit. A sky thing's OffHeight and a floor ThingElement are capped by the height of the
	/// region under them. Everything else uses the inspector maxValue. The bound is set before
	/// LargeValue because Unity clamps slider.value to the current range. A ModelElement whose
	/// parent is not a wall, sky board or floor keeps its previous max and value.
	/// </summary>
	public void OnPropertyManageChange (Transform trans) {
		isListen = false;
		slider.minValue = minValue;
		ModelDataManage modelData = trans.GetComponent<ModelDataManage> ();

		if(modelData){
			if(modelData.divideType == DivideAreaType.Door) {
				slider.maxValue = maxValue;
				if (type == ValueType.Height) {
					slider.maxValue = HotelGeneraterManage.instance.GetDoorMaxHeight(modelData.cRThing);
				}
				LargeValue (propertyManage, PointLineManage.enlargeConversion);
			}else if(modelData.divideType == DivideAreaType.SkyThing) {
				slider.maxValue = maxValue;
				if (type == ValueType.OffHeight) {
					// The offset from the hall root on the XZ plane is multiplied by enlargeUnit;
					// if enlargeUnit were 1000, an offset of (2, 3) would query point (2000,
					// 3000).
					Vector2 pos = new Vector2 (
						 trans.position.x - Hall3D.hall3DRoot.position.x,
						 trans.position.z - Hall3D.hall3DRoot.position.z) * PropertyManage.enlargeUnit;
					FenvoVan.CRRegion regionHall = FenvoVan.CloseRegionManager.Instance.hallLayout.GetRegionIncludePoint(pos);
					if (regionHall != null) {
						slider.maxValue = regionHall.hallHeight;
					} else {
						slider.maxValue = maxValue;
					}
				}
				LargeValue (propertyManage, DivideManage.enlargeConversion);
			} else {
				slider.maxValue = maxValue;
				LargeValue (propertyManage, DivideManage.enlargeConversion);
			}
		}else if(trans.GetComponent<ModelElement>()){
			ModelElement modelElement = trans.GetComponent<ModelElement> ();
			DivideAreaType parentType = modelElement.GetParentType ();
			if (parentType == DivideAreaType.Wall || parentType == DivideAreaType.SkyBoard || parentType == DivideAreaType.Floor) {
				slider.maxValue = maxValue;
				LargeValue (propertyManage, DivideManage.enlargeConversion);
			}
		}else if(trans.GetComponent<ThingElement>()){
			ThingElement thingElement = trans.GetComponent<ThingElement> ();
			if (thingElement) {
				slider.maxValue = maxValue;
				if (thingElement.thingType == ThingElement.ThingType.FloorThing) {
					FenvoVan.CRRegion regionHall = FenvoVan.CloseRegionManager.Instance.decorateLayout.GetRegionIncludePoint(thingElement.CrThing.position);
					if (regionHall != null) {
						slider.maxValue = regionHall.hallHeight;
					} else {
						slider.maxValue = maxValue;
					}
				}
				LargeValue (propertyManage, DivideManage.enlargeConversion);
			}
		}
		isListen = true;
	}

	/// <summary>
	/// Angle is copied unscaled, while every other dimension is multiplied by scale. The field
	/// shows the value after slider clamping, rounded to a whole number.
	/// </summary>
	private void LargeValue (PropertyManage property , float scale) {
		switch (type) {
		case ValueType.Length:
			slider.value = property.Length * scale;
			inputField.text = slider.value.ToString ("f0");
			break;
		case ValueType.Width:
			slider.value = property.Width * scale;
			inputField.text = slider.value.ToString ("f0");
			break;
		case ValueType.Height:
			slider.value = property.Height * scale;
			inputField.text = slider.value.ToString ("f0");
			break;
		case ValueType.Angle:
			slider.value = property.Angle;
			inputField.text = slider.value.ToString ("f0");
			break;
		case ValueType.OffHeight:
			slider.value = property.OffHeight * scale;
			inputField.text = slider.value.ToString ("f0");
			break;
		}
	}

	/// <summary>
	/// Reverses LargeValue: Angle passes through, a door uses PointLineManage.narrowConversion, and
	/// all else uses DivideManage.narrowConversion. Returns 0 if no PropertyManage is found.
	/// </summary>
	private float NarrowValue (float value) {
		PropertyManage pm = propertyManage.GetComponent<PropertyManage> ();
		if (pm) {
			if(type == ValueType.Angle) {
				return value;
			}else{
				ModelDataManage modelData = pm.CurrentTrans.GetComponent<ModelDataManage> ();

				if(modelData){
					if(modelData.divideType == DivideAreaType.Door) {
						return value * PointLineManage.narrowConversion;
					}else{
						return value * DivideManage.narrowConversion;
					}
				}else{
					return value * DivideManage.narrowConversion;
				}
			}
		}
		return 0;
	}

	public void OnSliderChangeClick (float value) {
		if (isListen) {
			// Reads slider.value rather than the argument; both hold the same value here.
			value = NarrowValue (slider.value);
			propertyManage.AssignmentValue (type, value);
		}
	}

	public void OnInputFieldChangeClick (string value) {
		if (isListen) {
			// If the text does not parse, val starts from 0 and is then clamped to the slider
			// range like any other entry.
			float val = 0;

			float.TryParse (inputField.text, out val);
			if (val <= slider.minValue) {
				val = slider.minValue;
			} else if (val >= slider.maxValue) {
				val = slider.maxValue;
			}

			// Formatting with f0 and parsing back rounds the entry, e.g. 1234.6 becomes 1235, so
			// the stored value matches the displayed text.
			inputField.text = val.ToString ("f0");
			val = float.Parse (inputField.text);
			val = NarrowValue (val);

			propertyManage.AssignmentValue (type, val);
		}
	}

	/// <summary>
	/// Returns the displayed value in scaled units, not the narrowed value sent to PropertyManage.
	/// </summary>
	public float GetSliderValue () {
		return float.Parse (inputField.text);
	}
}
