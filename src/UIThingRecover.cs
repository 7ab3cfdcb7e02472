/*
 * Restores the selected object's default size or material when the Recovery button is pressed.
 * RecordData must be called first: its first call finds the button and hooks up OnRecoveryEvent,
 * and every call stores the PropertyManage whose CurrentTrans gets restored. OnRecoveryEvent
 * checks the selection for UIPlane, ThingElement, ModelDataManage and ModelElement, in that order,
 * and acts on the first one found. It either resets a material and refreshes PropertyManage's
 * material attributes, or builds a RecoverData from mesh bounds and passes it to RecovertyData.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using FenvoVan;

/// <summary>
/// Holds dimensions already converted: mesh sizes are multiplied by enlargeUnit and a
/// narrowConversion factor before being stored here.
/// </summary>
public class RecoverData {
	public float length = 0;
	public float width = 0;
	public float height = 0;
	public float angle = 0;
	public float offHeight = 0;
}

public class UIThingRecover : MonoBehaviour {

	private Button recoveryBut;
	/// <summary>
	/// Stops repeated RecordData calls from adding the button listener again; Start sets it back to
	/// false.
	/// </summary>
	private bool isInit = false;

	public RecoverData recoverData;
	private PropertyManage propertyManage;

	private void InitData(){
		if (isInit) {
			return;
		} else {
			isInit = true;
		}
		recoveryBut = transform.Find ("Recovery").GetComponent<Button> ();
		recoveryBut.onClick.AddListener (OnRecoveryEvent);
		recoverData = new RecoverData();
	}

	void Start () {
		isInit = false;
	}

	void Update () {

	}

	void OnDestroy() {
		if (recoveryBut && recoveryBut.onClick.GetPersistentEventCount() > 0) {
			recoveryBut.onClick.RemoveListener(OnRecoveryEvent);
		}
	}

	public void RecordData (PropertyManage property) {
		InitData ();
		propertyManage = property;
	}

	public void OnRecoveryEvent () {
		if (propertyManage) {
			Transform trans = propertyManage.CurrentTrans;
			if (trans != null) {
				if (trans.GetComponent<UIPlane>()) {
					UIPlane plane = trans.GetComponent<UIPlane>();
					if (plane) {
						// The material is reset before RecoverMatAttribut and before the texture
						// is reapplied, so both read the restored material.
						plane.cregion.material.Reset();
						propertyManage.RecoverMatAttribut();
						plane.SetPlaneTexture(plane.cregion.material.material.mainTexture, true);
					}
				}else if(trans.GetComponent<ThingElement>()){
					ThingElement thingElement = trans.GetComponent<ThingElement>();
					if (thingElement) {
						if (thingElement.CrThing != null) {
							if (thingElement.CrThing.thing3d != null) {
								ThingObject thingObject = thingElement.CrThing.thing3d;
								// Ceiling and floor objects take the mesh's y as height, while
								// wall objects take it as width.
								if (thingObject.PlaceType == ThingObjectPlaceType.Ceiling || thingObject.PlaceType == ThingObjectPlaceType.Floor) {
									recorty(thingObject.gameObject, propertyManage, true);
								} else if (thingObject.PlaceType == ThingObjectPlaceType.Wall) {
									recorty(thingObject.gameObject, propertyManage);
								}
							}
						}
					}
				} else if(trans.GetComponent<ModelDataManage>()){
				    ModelDataManage modelData = trans.GetComponent<ModelDataManage>();
					if (modelData) {
						switch (modelData.divideType) {
						case DivideAreaType.Door:
							RecoverData rd = new RecoverData ();
                            // Door length and width come from the mesh bounds with the
                            // PointLineManage factor, the same factor the range sliders use for
                            // doors. Height is a fixed 2500 before conversion.
                            Vector3 size = ModelUtility.GetMeshSize(modelData.gameObject);
                            rd.length = size.x * PropertyManage.enlargeUnit * PointLineManage.narrowConversion;
							rd.width = size.z * PropertyManage.enlargeUnit * PointLineManage.narrowConversion;
							rd.height = 2500 * PointLineManage.narrowConversion;
							rd.angle = 0;
							rd.offHeight = 0;
							propertyManage.RecovertyData (rd);
							break;
						case DivideAreaType.WallThing:
							recorty (modelData.gameObject, propertyManage, true);
							break;
						case DivideAreaType.SkyThing:
							recorty (modelData.gameObject, propertyManage, true);
							break;
						case DivideAreaType.Pillar:
							RecoverData pillarData = new RecoverData ();
							// A pillar goes back to one enlargeUnit square after conversion and
							// keeps its current height; its base material is then reset.
							pillarData.length = PropertyManage.enlargeUnit * DivideManage.narrowConversion;
							pillarData.width = PropertyManage.enlargeUnit * DivideManage.narrowConversion;
							pillarData.height = propertyManage.Height;
							pillarData.angle = 0;
							pillarData.offHeight = 0;
							propertyManage.RecovertyData (pillarData);
							modelData.cRThing.GetDecorate ().baseMaterial.Reset ();
							propertyManage.RecoverMatAttribut ();
							break;
						}
					}
				} else if(trans.GetComponent<ModelElement>()){
					ModelElement modelElement = trans.GetComponent<ModelElement>();
					if (modelElement) {
						modelElement.decoMaterial.Reset();
						propertyManage.RecoverMatAttribut();
					}
				}
			}
		}
	}

	/// <summary>
	/// With isYZChange true, mesh x, z and y become length, width and height. With false, y and z
	/// swap places, so a mesh of (1, 2, 0.5) takes its width from 2 and its height from 0.5.
	/// </summary>
	private void recorty(GameObject go, PropertyManage propertyManage, bool isYZChange = false) {
		if (isYZChange) {
			RecoverData recorty = new RecoverData();
            Vector3 size = ModelUtility.GetMeshSize(go);
            recorty.length = size.x * PropertyManage.enlargeUnit * DivideManage.narrowConversion;
			recorty.width = size.z * PropertyManage.enlargeUnit * DivideManage.narrowConversion;
			recorty.height = size.y * PropertyManage.enlargeUnit * DivideManage.narrowConversion;
			recorty.angle = 0;
			recorty.offHeight = 0;
			propertyManage.RecovertyData(recorty);
		} else {
			RecoverData recorty = new RecoverData();
            Vector3 size = ModelUtility.GetMeshSize(go);
            recorty.length = size.x * PropertyManage.enlargeUnit * DivideManage.narrowConversion;
			recorty.width = size.y * PropertyManage.enlargeUnit * DivideManage.narrowConversion;
			recorty.height = size.z * PropertyManage.enlargeUnit * DivideManage.narrowConversion;
			recorty.angle = 0;
			recorty.offHeight = 0;
			propertyManage.RecovertyData(recorty);
		}
	}
}
