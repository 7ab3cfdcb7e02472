/*
 * Snapshots a Transform's local position, rotation and scale so they can be written back to any
 * Transform or copied to another snapshot.
 */
using UnityEngine;

/// <summary>
/// Save go states.
/// </summary>
public class AnchorObject
{
	/// <summary>
	/// Defaults match an identity transform: no offset, no rotation, unit scale.
	/// </summary>
	private Vector3 m_Position = Vector3.zero;
	private Vector3 m_Rotation = Vector3.zero;
	private Vector3 m_Scale    = Vector3.one;

	public Vector3 position
	{
		get { return m_Position; }
		set { m_Position = value; }

	}
	public Vector3 rotation
	{
		get { return m_Rotation; }
		set { m_Rotation = value; }
        
	}
	public Vector3 scale
	{
		get { return m_Scale; }
		set { m_Scale = value; }
	}

	public void FromObject(Transform go){
		m_Position = go.localPosition;
		// Rotation is stored as Euler angles in degrees and rebuilt by Quaternion.Euler in
		// ToObject.
		m_Rotation = go.localRotation.eulerAngles;
		m_Scale    = go.localScale;
	}

	public void ToObject(Transform go){
		go.localPosition = m_Position;
		go.localRotation = Quaternion.Euler(m_Rotation);
		go.localScale    = m_Scale;
	}

	public void FromAnchor(AnchorObject anchor){
		m_Position = anchor.position;
		m_Rotation = anchor.rotation;
		m_Scale    = anchor.scale;
	}
}
