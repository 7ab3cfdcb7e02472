/*
 * Moves a Transform through a list of camera clips with DOTween, and shows each clip between a
 * camera fade-out and a fade-in. Clips are loaded from an XML text asset or built in code, stored
 * in m_PathClips, and tagged with an area type. PlayMovePath starts or stops playback. Each fade
 * completion runs FadeFinished, which builds a Sequence for the current clip in PlayPathClip. When
 * that sequence completes, PathClipFinished picks the next clip and fades again. m_currentClipIdx
 * and m_isWaitFade are the shared state that keep this loop in order, and voice clips can stretch
 * a clip's long parts to fit their length.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Xml;
using System;

public class MovePath : MonoBehaviour {

	/// <summary>
	/// Selects which shape AddPathClip builds: a straight move, a straight move with a slow yaw
	/// sweep, or a curved path around the end point.
	/// </summary>
	public enum PathClipType {
		MoveLine = 0,
		MoveLineRotate = 1,
		MoveCircle = 2
	}
	/// <summary>
	/// XML clips get the values from TStage through Food in file order. The preview clip uses None
	/// and the generated voice clip uses Hall. The integer value also indexes m_ignoreAreaType.
	/// </summary>
	public enum PathAreaType {
		None = 0,		// for pc
		Hall,			// hall	
		TStage,			// t台
		Stage,			// 舞台
		MainTable,		// 主桌
		GuestTable,		// 嘉宾桌
		Welcome,		// 门口背景板
		Sign,			// 签名板
		Food			// 餐区
	}

	public VRCameraFade m_CameraFade;
	public Transform m_MoveObject;
	public TextAsset m_MovePathAsset;
	public string m_MovePathName;
	public string m_AlterName;
	public bool m_RandomPlay = true;
	public float m_PlaySpeed = 1.0f;

	// this event raised before play begin.
	public event Action OnPlayBegin;

	// this event raised after play full finished.
	public event Action OnPlayEnd;

	/// <summary>
	/// Becomes true in FadeFinished when clip 0 starts, and becomes false once PlayPathClip finds
	/// no clip at the current index.
	/// </summary>
	public bool IsPlaying {
		get { return m_isPlaying; }
	}


	private enum PathAniType {
		IDLE = 0,
		MOVE,
		ROTATE,
		LOOKAT,
		PATH
	}
	/// <summary>
	/// One tween step of a clip. For MOVE, ROTATE and LOOKAT, `to` is the target. For PATH, `to` is
	/// the optional look-at point and `points` are the curve's control points.
	/// </summary>
	private class PathPart
	{
		public PathAniType type;
		public Vector3 to;
		public float duration;	// how long do animation, in seconds.
		/// <summary>
		/// PlayPathClip inserts the part at this time only when the value is above 0. The default
		/// 0, and any negative value, append the part after the previous ones instead.
		/// </summary>
		public float atTime;	// when this part ani start to play, -1 indicate auto calculate.
		public Vector3[] points;
		public bool bLookat;

		/// <summary>
		/// Lists the points only for PATH parts with more than one point.
		/// </summary>
		public override string ToString ()
		{
			string strPoint = type + " " + this.to.ToString () + " d:" + duration + " t:" + atTime;
			if(type == PathAniType.PATH && points.Length > 1) {
				for(int n=0; n<points.Length; n++) {
					strPoint = strPoint + " " + points[n].ToString ();
				}
			}
			return strPoint;
		}
	}
	/// <summary>
	/// A clip is played as one DOTween Sequence, and it can be skipped as a whole by its area type.
	/// </summary>
	private class PathClip
	{
		public PathAreaType areaType;
		public ArrayList parts = new ArrayList();
	}
	private ArrayList m_PathClips = new ArrayList();
	private Sequence tweenSeq;
	private bool m_isPlaying = false;
	private int m_currentClipIdx = 0;
	private bool m_isWaitFade = false;
	private VoiceInfo m_voicePlay = null;
	/// <summary>
	/// Has nine slots, one per PathAreaType value from None to Food. Values outside that range are
	/// treated as ignored by IsIgnoreAreaType.
	/// </summary>
	private bool[] m_ignoreAreaType = new bool[9];

	/// <summary>
	/// Loads the path only when a move object is set, a source is given, and no clips were loaded
	/// yet, for example by an earlier InitMovePath call.
	/// </summary>
	void Start () {
		if(m_MoveObject) {
			if(m_MovePathAsset || m_MovePathName.Length > 0) {
				if (m_PathClips.Count < 1) {
					LoadPathFromXml ( m_MovePathAsset, m_MovePathName, m_AlterName );
				}
			}
		}

		// In case preview the fade is dropped, so clips chain directly through FadeFinished
		// without any fade.
		if (MySettings.IsCasePreview) {
			m_CameraFade = null;
		}

		if (m_CameraFade) {
			// FadeFinished is what drives playback forward after every fade-out started in
			// PlayMovePath and PathClipFinished.
			m_CameraFade.OnFadeComplete += FadeFinished;
		}
	}

	void Update() {
		if (MySettings.IsCasePreview) {
			// These keys set the style that AddCasePathClip1 reads when it builds the preview clip
			// on the next play. A clip that is already playing is unchanged.
			if (Input.GetKeyUp (KeyCode.Alpha1)) {
				MySettings.CasePreviewStyle = 1;
			} else if (Input.GetKeyUp (KeyCode.Alpha2)) {
				MySettings.CasePreviewStyle = 2;
			} else if (Input.GetKeyUp (KeyCode.Alpha3)) {
				MySettings.CasePreviewStyle = 3;
			} else if (Input.GetKeyUp (KeyCode.Alpha4)) {
				MySettings.CasePreviewStyle = 4;
			}
		}
	}

	/// <summary>
	/// Limits the speed to the range 0.1 to 10. PlayPathClip multiplies durations by this value, so
	/// 2 makes a 3 s part last 6 s.
	/// </summary>
	public void SetPlaySpeed( float speed )
	{
		if (speed > 10.0f)
			speed = 10.0f;
		else if (speed < 0.1f)
			speed = 0.1f;

		this.m_PlaySpeed = speed;
	}

	public void InitMoveObject( Transform theObject )
	{
		m_MoveObject = theObject;
	}

	/// <summary>
	/// Resets all playback state and clears every ignore flag before loading. If pathName is empty
	/// nothing is loaded, even when pathAsset is given. Returns whether any clip is now available.
	/// </summary>
	public bool InitMovePath( string pathName, string alterName, TextAsset pathAsset = null )
	{
		if (m_PathClips.Count > 0) {
			// Stops the running sequence first, so its OnComplete cannot call PathClipFinished on
			// the cleared list.
			tweenSeq.Kill ();
			m_PathClips.Clear ();
		}
		m_isPlaying = false;
		m_currentClipIdx = 0;
		m_isWaitFade = false;
		for (int n = 0; n < m_ignoreAreaType.Length; n++) {
			m_ignoreAreaType [n] = false;
		}

		m_MovePathAsset = pathAsset;
		m_MovePathName = pathName;
		m_AlterName = alterName;
		if (pathName.Length > 0) {
			LoadPathFromXml ( pathAsset, m_MovePathName, m_AlterName );
		}

		return m_PathClips.Count > 0 ? true : false;
	}

	public void SetIgnoreAreaType( PathAreaType areaType, bool bIgnore ) {
		int nPos = (int)areaType;
		if (nPos >= 0 && nPos < m_ignoreAreaType.Length) {
			m_ignoreAreaType [nPos] = bIgnore;
		}
	}

	// 如果areaType没有设置，总是忽略
	public bool IsIgnoreAreaType( PathAreaType areaType ) {
		int nPos = (int)areaType;
		if (nPos >= 0 && nPos < m_ignoreAreaType.Length) {
			return m_ignoreAreaType [nPos];
		}
		return true;
	}

	/// <summary>
	/// Returns the first clip with that area type, or null if there is none.
	/// </summary>
	private PathClip GetPathClip( PathAreaType areaType ) 
	{
		PathClip pathClip = null;
		foreach ( PathClip theClip in m_PathClips ) 
		{
			if (theClip.areaType == areaType)
			{
				pathClip = theClip;
				break;
			}
		} // foreach

		return pathClip;
	}

	/// <summary>
	/// Returns false and does nothing while a fade is pending or when no clips exist. Otherwise it
	/// fades out, and the actual start or stop happens in FadeFinished.
	/// </summary>
	public bool PlayMovePath( bool bPlay )
	{
		bool theRet = false;

		if ( m_PathClips.Count > 0 && !m_isWaitFade )
		{
			if ( bPlay )
			{
				if (tweenSeq != null) {
					tweenSeq.Kill ();
				}
				m_currentClipIdx = 0;

				// Adds a Hall clip only once, because a second play finds the Hall clip already
				// present. Clip 0 is expected to be the first XML clip. The random insertion never
				// places a clip at index 0, so that clip stays first.
				if (m_voicePlay != null && m_voicePlay.GetVoiceItem (PathAreaType.Hall) != null && GetPathClip (PathAreaType.Hall) == null) {
					PathClip theClip = (PathClip)m_PathClips [0]; // 第一段是到t台的
					Vector3 posFrom = Vector3.zero;
					Vector3 posTo = Vector3.zero;
					float rotTo = 0;
					foreach (PathPart thePart in theClip.parts) {
						// Short MOVE parts (1 s or less) are the instant jump to the start, and
						// the longer one is the travel target. The last ROTATE gives the yaw.
						if (thePart.type == PathAniType.MOVE) {
							if (thePart.duration > 1.0f) {
								posTo = thePart.to;
							} else {
								posFrom = thePart.to;
							}
						} else if (thePart.type == PathAniType.ROTATE) {
							rotTo = thePart.to.y;
						}
					}
						
					posFrom.y = 2.5f;
					Vector3 theTo1 = posFrom;
					Vector3 theTo2 = posFrom;
					// The sweep runs 6 units across x at height 2.5, centred on the start. For
					// example, with a start of (0, y, 5) and a target with z 10, it runs from x -3
					// to x 3. The direction flips when the target lies at lower z.
					if (posTo.z > posFrom.z) {
						theTo1.x -= 3.0f;
						theTo2.x += 3.0f;
					} else {
						theTo1.x += 3.0f;
						theTo2.x -= 3.0f;
					}

					// This clip is inserted at index 0, so the Hall sweep plays before the TStage
					// clip.
					AddPathClip ( PathClipType.MoveLineRotate, theTo1, theTo2,
									rotTo, 15.0f, true, PathAreaType.Hall, true );
				}

				if (MySettings.IsCasePreview) {
					// This runs after the Hall insertion and also inserts at 0, so the preview
					// clip plays first.
					AddCasePreviewPath ();
				}
			}
			else
			{
				tweenSeq.Kill ();
				// Setting the index past the end makes the FadeFinished that follows find no clip,
				// which ends playback and raises OnPlayEnd.
				m_currentClipIdx = m_PathClips.Count;
			}

			if (m_CameraFade) {
				m_CameraFade.FadeOut ();
				m_isWaitFade = true;
			}
			else {
				// The flag must be set before calling FadeFinished, because FadeFinished ignores
				// calls while it is false.
				m_isWaitFade = true;
				FadeFinished ();
			}

			theRet = true;
		}
		return theRet;
	}

	private void PathClipFinished(  )
	{
		// determin next no ignore area type.
		m_currentClipIdx++;
		// Skips at most five ignored clips in a row. An index past the end just passes the
		// remaining rounds, and FadeFinished then ends playback. Clip 0 is never checked, because
		// this only runs after a clip ends.
		for (int n = 0; n < 5; n++) {
			if (m_currentClipIdx >= 0 && m_currentClipIdx < m_PathClips.Count) {
				bool bIsIgnore = false;
				PathClip thePathClip = (PathClip) m_PathClips [m_currentClipIdx];
				// Welcome, Sign and Food clips are skipped when their setting is 0, whatever the
				// ignore flags say.
				if (thePathClip.areaType == PathAreaType.Welcome && MySettings.diySelectWelcome == 0) {
					bIsIgnore = true;
				}
				if (thePathClip.areaType == PathAreaType.Sign && MySettings.diySelectSign == 0) {
					bIsIgnore = true;
				}
				if (thePathClip.areaType == PathAreaType.Food && MySettings.diySelectFood == 0) {
					bIsIgnore = true;
				}
				if (!bIsIgnore && IsIgnoreAreaType (thePathClip.areaType)) {
					bIsIgnore = true;
				}
				if (bIsIgnore) {
					m_currentClipIdx++;
				} else {
					break;
				}
			}
		} // for

		if (m_CameraFade) {
			m_CameraFade.FadeOut ();
			m_isWaitFade = true;
		}
		else {
			m_isWaitFade = true;
			FadeFinished ();
		}
	}

	private void FadeFinished()
	{
		// Any call to FadeFinished is ignored unless a fade-out was requested, so each clip
		// advances once.
		if (m_isWaitFade) {
			m_isWaitFade = false;

			// Index 0 means a fresh start, so OnPlayBegin fires before the first clip is built.
			if(0 == m_currentClipIdx) {
				m_isPlaying = true;
				if( OnPlayBegin != null) {
					OnPlayBegin();
				}
			}

			if (m_voicePlay != null && m_voicePlay.GetVoiceCount () > 0
			    && m_currentClipIdx >= 0 && m_currentClipIdx < m_PathClips.Count) 
			{
				PathClip theClip = (PathClip)m_PathClips [m_currentClipIdx];
				VoiceInfo.VoiceItem theItem = m_voicePlay.GetVoiceItem (theClip.areaType);
				if (theItem != null && !string.IsNullOrEmpty (theItem.voiceUrl)) {
					foreach (PathPart thePart in theClip.parts) {
						// Only parts longer than 2 s are stretched, and the stored duration is
						// changed in place. PlayPathClip later multiplies by the speed, so the
						// part takes 2 × speed + voice duration. For example, at speed 2 with a 10
						// s voice, it is stored as 7 and plays for 14 s.
						if (thePart.duration > 2.0f) {
							thePart.duration = 2.0f + theItem.duration / m_PlaySpeed;
						}
					}
					StartCoroutine (m_voicePlay.PlayVoice (theItem.voiceUrl));
				}
			}

			if( !PlayPathClip() ) {
				m_isPlaying = false;
				if(OnPlayEnd != null) {
					OnPlayEnd();

					// In case preview the preview clip (area None) was inserted at index 0 on play,
					// unless there was no TStage clip. It is removed here so that each play adds
					// exactly one fresh preview clip. This only runs when OnPlayEnd has a listener.
					if (MySettings.IsCasePreview && ((PathClip)m_PathClips [0]).areaType == PathAreaType.None) {
						m_PathClips.RemoveAt (0);
					}
				}
			}

			// fade
			if (m_CameraFade) {
				// The fade-in also runs after playback ends, so the view is not left faded out.
				m_CameraFade.FadeIn ();
			}
		}
	}

	private bool PlayPathClip()
	{
		bool bRet = false;
		if (m_currentClipIdx >= 0 && m_currentClipIdx < m_PathClips.Count) {
			PathClip thePathClip = (PathClip)m_PathClips [m_currentClipIdx];

			// Parts with no start time are appended one after another. Timed parts are placed at
			// an absolute time that is not scaled by speed. Their durations are scaled.
			tweenSeq = DOTween.Sequence ();
			foreach (PathPart thePart in thePathClip.parts) {
				float duration = thePart.duration * m_PlaySpeed;
				if (thePart.type == PathAniType.MOVE) {
					if (thePart.atTime > 0) {
						tweenSeq.Insert (thePart.atTime, m_MoveObject.DOLocalMove (thePart.to, duration)).SetEase (Ease.Linear);
					} else {
						tweenSeq.Append (m_MoveObject.DOLocalMove (thePart.to, duration)).SetEase (Ease.Linear);
					}
				} else if (thePart.type == PathAniType.ROTATE) {
					if (thePart.atTime > 0) {
						tweenSeq.Insert (thePart.atTime, m_MoveObject.DOLocalRotate (thePart.to, duration, RotateMode.Fast)).SetEase (Ease.Linear);
					} else {
						tweenSeq.Append (m_MoveObject.DOLocalRotate (thePart.to, duration, RotateMode.Fast)).SetEase (Ease.Linear);
					}
				} else if (thePart.type == PathAniType.LOOKAT) {
					if (thePart.atTime > 0) {
						tweenSeq.Insert (thePart.atTime, m_MoveObject.DOLookAt (thePart.to, duration, AxisConstraint.None)).SetEase (Ease.Linear);
					} else {
						tweenSeq.Append (m_MoveObject.DOLookAt (thePart.to, duration, AxisConstraint.None)).SetEase (Ease.Linear);
					}
				} else if (thePart.type == PathAniType.PATH) {
					if (thePart.bLookat) {
						if (thePart.atTime > 0) {
							// The curve passes through the points as Catmull-Rom in full 3D with
							// resolution 10. It is left open, and the object keeps facing `to`
							// while it moves.
							tweenSeq.Insert (thePart.atTime, m_MoveObject.DOPath (thePart.points, 
								duration, PathType.CatmullRom, PathMode.Full3D, 10).SetOptions (false, AxisConstraint.None, AxisConstraint.None)
									.SetLookAt(thePart.to));
						} else {
							tweenSeq.Append (m_MoveObject.DOPath (thePart.points,
								duration, PathType.CatmullRom, PathMode.Full3D, 10).SetOptions (false, AxisConstraint.None, AxisConstraint.None)
									.SetLookAt (thePart.to));
						}
					} else {
						if (thePart.atTime > 0) {
							tweenSeq.Insert (thePart.atTime, m_MoveObject.DOPath (thePart.points, 
								duration, PathType.CatmullRom, PathMode.Full3D, 10).SetOptions (false, AxisConstraint.None, AxisConstraint.None));
						} else {
							tweenSeq.Append (m_MoveObject.DOPath (thePart.points,
								duration, PathType.CatmullRom, PathMode.Full3D, 10).SetOptions (false, AxisConstraint.None, AxisConstraint.None));
						}
					}
				}
			}
			// When the sequence completes, the next clip is chosen. Killing the sequence elsewhere
			// prevents that step.
			tweenSeq.OnComplete (PathClipFinished);

			bRet = true;
		}
		return bRet;
	}

	private void LoadPathFromXml(TextAsset pathAsset, string fileName, string alterName)
	{
		Debug.Log ("-- to load move path xml: " + fileName + " or " + alterName );
		// Tries the given asset first, then Resources/MovePath/fileName, then
		// Resources/MovePath/alterName.
		TextAsset xmlPath = pathAsset;
		string strPathPath = "MovePath/" + fileName;
		if ( xmlPath == null && fileName != null && fileName.Length > 0) {
			xmlPath = (TextAsset)Resources.Load (strPathPath, typeof(TextAsset));
		}
		if (xmlPath == null && alterName != null && alterName.Length > 0) {
			strPathPath = "MovePath/" + alterName;
			xmlPath = (TextAsset)Resources.Load (strPathPath, typeof(TextAsset));
		}

		if (xmlPath != null) {
			XmlDocument doc = new XmlDocument ();
			doc.LoadXml (xmlPath.text);

			// Area types follow the order of clip elements, starting at TStage. The eighth clip
			// and later ones get values past Food, which IsIgnoreAreaType reports as ignored.
			int nAreaTypeIdx = (int)PathAreaType.TStage;
			XmlNodeList stepNodeList = doc.SelectSingleNode ("movepath").ChildNodes;
			foreach (XmlNode node in stepNodeList) {
				if (node.Name == "clip") {
					PathClip pathClip = new PathClip ();
					pathClip.areaType = (PathAreaType)nAreaTypeIdx;
					nAreaTypeIdx++;
					foreach (XmlNode childNode in node) {
						XmlElement part = childNode as XmlElement;
						if (part == null) {
							continue;
						}
						PathPart thePart = new PathPart ();
						// Each of move, rotate and lookat needs x, y and z attributes. Every part
						// needs d. A missing attribute reaches float.Parse as an empty string and
						// throws. The parse also uses the current culture's number format.
						if (part.Name == "move" || part.Name == "rotate" || part.Name == "lookat") {
							if (part.Name == "move") {
								thePart.type = PathAniType.MOVE;
							} else if (part.Name == "rotate") {
								thePart.type = PathAniType.ROTATE;
							} else if (part.Name == "lookat") {
								thePart.type = PathAniType.LOOKAT;
							}

							thePart.to.x = float.Parse (part.GetAttribute ("x"));
							thePart.to.y = float.Parse (part.GetAttribute ("y"));
							thePart.to.z = float.Parse (part.GetAttribute ("z"));
						} else if (part.Name == "path") {
							thePart.type = PathAniType.PATH;
							// If a path element has its own x, y and z, the camera faces that
							// point while it follows the path.
							if (part.HasAttribute ("x")) {
								thePart.to.x = float.Parse (part.GetAttribute ("x"));
								thePart.to.y = float.Parse (part.GetAttribute ("y"));
								thePart.to.z = float.Parse (part.GetAttribute ("z"));
								thePart.bLookat = true;
							} else {
								thePart.bLookat = false;
							}
							// A path needs at least two point children; other nodes are skipped.
							XmlNodeList pointNodes = part.GetElementsByTagName("point");
							// GetElementsByTagName also finds nested point elements. With fewer
							// than two points, the points array stays null.
							if (pointNodes.Count > 1) {
								thePart.points = new Vector3[pointNodes.Count];
								int nPathIdx = 0;
								foreach (XmlElement pathpart in pointNodes) {
									if (pathpart.Name == "point") {
										thePart.points [nPathIdx].x = float.Parse (pathpart.GetAttribute ("x"));
										thePart.points [nPathIdx].y = float.Parse (pathpart.GetAttribute ("y"));
										thePart.points [nPathIdx].z = float.Parse (pathpart.GetAttribute ("z"));
										nPathIdx++;
									}
								}
							}
						} else {
							// An unknown element is still given a duration and added. Its type
							// stays IDLE, and PlayPathClip builds no tween for it.
							Debug.Log ("warning -- invalid type: " + part.Name );
						}

						thePart.duration = float.Parse (part.GetAttribute ("d"));
						if (part.HasAttribute ("t")) {
							thePart.atTime = float.Parse (part.GetAttribute ("t"));
						}

						pathClip.parts.Add (thePart);
					}

					// The area type is set before this shuffle, so it stays with the clip.
					// Range(0, 3) returns 0, 1 or 2, so about one clip in three is inserted at
					// index 1, or at index 4 once four clips exist, instead of appended. Index 0
					// is never displaced.
					if (pathClip.parts.Count > 0) {
						if (m_RandomPlay && m_PathClips.Count > 0 && UnityEngine.Random.Range(0, 3) == 0) {
							if (m_PathClips.Count < 4) {
								m_PathClips.Insert(1, pathClip);
							} else {
								m_PathClips.Insert(4, pathClip);
							}
						} else {
							m_PathClips.Add(pathClip);
						}
					}
				}
			}
		} else {
			Debug.Log ("warning -- can't find xml file: " + strPathPath );
		}
	}

	public void AddPathClip( PathClipType type, Vector3 startPos, Vector3 endPos, 
		float rotateYAngle, float duration, bool bLineReverse, PathAreaType areaType, bool insertFirst = false )
	{
		PathClip pathClip = new PathClip ();
		pathClip.areaType = areaType;

		// Wraps the angle once into 0 to 360. For example, -30 becomes 330 and 400 becomes 40, but
		// 800 only becomes 440.
		rotateYAngle = rotateYAngle < 0 ? rotateYAngle + 360.0f : (rotateYAngle > 360.0f ? rotateYAngle - 360.0f : rotateYAngle);
		Vector3 vecRotate = new Vector3 (0.0f, rotateYAngle, 0.0f);
		if (PathClipType.MoveLine == type) {
			PathPart partStart = new PathPart ();
			partStart.type = PathAniType.MOVE;
			partStart.to = startPos;
			partStart.duration = 0.01f;	// 0.01表示立即执行，而不是0
			pathClip.parts.Add (partStart);
			PathPart partRotet = new PathPart ();
			partRotet.type = PathAniType.ROTATE;
			partRotet.to = vecRotate;
			partRotet.duration = 0.01f;
			pathClip.parts.Add (partRotet);
			PathPart partMove = new PathPart ();
			partMove.type = PathAniType.MOVE;
			partMove.to = endPos;
			partMove.duration = duration;
			pathClip.parts.Add (partMove);
		}
		else if (type == PathClipType.MoveLineRotate) {
			Vector3 theRotate1 = vecRotate;
			Vector3 theRotate2 = vecRotate;
			if (bLineReverse) {
				theRotate1.y += 10;
				theRotate2.y -= 10;
			} else {
				theRotate1.y -= 10;
				theRotate2.y += 10;
			}

			PathPart partStart = new PathPart ();
			partStart.type = PathAniType.MOVE;
			partStart.to = startPos;
			partStart.duration = 0.01f;
			pathClip.parts.Add (partStart);
			PathPart partRotate1 = new PathPart ();
			partRotate1.type = PathAniType.ROTATE;
			partRotate1.to = theRotate1;
			partRotate1.duration = 0.01f;
			pathClip.parts.Add (partRotate1);

			PathPart partMove = new PathPart ();
			partMove.type = PathAniType.MOVE;
			partMove.to = endPos;
			partMove.duration = duration;
			partMove.atTime = 0.1f;
			pathClip.parts.Add (partMove);
			PathPart partRotate2 = new PathPart ();
			partRotate2.type = PathAniType.ROTATE;
			partRotate2.to = theRotate2;
			partRotate2.duration = duration;
			partRotate2.atTime = 0.1f;
			pathClip.parts.Add (partRotate2);
		}
		else if (type == PathClipType.MoveCircle) {
			PathPart partStart = new PathPart ();
			partStart.type = PathAniType.MOVE;
			partStart.to = startPos;
			partStart.duration = 0.01f;	// 0.01表示立即执行，而不是0
			pathClip.parts.Add (partStart);
			PathPart partMove = new PathPart ();
			partMove.type = PathAniType.PATH;
			partMove.to = endPos;
			partMove.duration = duration;
			partMove.bLookat = true;
			// The control points swing around endPos at a radius equal to the start-to-end
			// distance. For example, a start of (0,0,0) and an end of (0,0,10) give points
			// (7,0,3), (10,0,10) and (7,0,17).
			float move_distance = Vector3.Distance (startPos, endPos);
			partMove.points = new Vector3[4];
			partMove.points [0] = startPos;
			if (endPos.z > startPos.z) {
				partMove.points [1] = endPos + new Vector3 (0.7f * move_distance, 0, -0.7f * move_distance);
				partMove.points [2] = endPos + new Vector3 (move_distance, 0, 0);
				partMove.points [3] = endPos + new Vector3 (0.7f * move_distance, 0, 0.7f * move_distance);
			} else {
				partMove.points [1] = endPos + new Vector3 (-0.7f * move_distance, 0, 0.7f * move_distance);
				partMove.points [2] = endPos + new Vector3 (-move_distance, 0, 0);
				partMove.points [3] = endPos + new Vector3 (-0.7f * move_distance, 0, -0.7f * move_distance);
			}
			pathClip.parts.Add (partMove);
		}

		// Uses the same placement rule as XML clips, except that insertFirst always puts the clip
		// at index 0.
		if (pathClip.parts.Count > 0) {
			if (insertFirst) {
				m_PathClips.Insert(0, pathClip);
			} else if (m_RandomPlay && m_PathClips.Count > 0 && UnityEngine.Random.Range(0, 3) == 0) {
				if (m_PathClips.Count < 4) {
					m_PathClips.Insert(1, pathClip);
				} else {
					m_PathClips.Insert(4, pathClip);
				}
			} else {
				m_PathClips.Add(pathClip);
			}
		}
	}

	private void AddCasePreviewPath()
	{
		// This needs a TStage clip, which is the first clip loaded from the XML. Without one
		// there is no preview path to add.
		PathClip pathClip = GetPathClip( PathAreaType.TStage );
		if (pathClip == null) {
			return;
		}
		Vector3 posStage = Vector3.zero;
		Vector3 posTStage = Vector3.zero;
		float posY = 0;
		// Reads the TStage clip the same way as the Hall code does: the short MOVE is the start,
		// the long MOVE is the target, and the last ROTATE gives the yaw.
		foreach (PathPart thePart in pathClip.parts) {
			if (thePart.type == PathAniType.MOVE) {
				if (thePart.duration > 1.0f) {
					posTStage = thePart.to;
				} else {
					posStage = thePart.to;
				}
			} else if (thePart.type == PathAniType.ROTATE) {
				posY = thePart.to.y;
			}
		} // foreach
		Vector3 posFrom = posStage;
		Vector3 posTo = posTStage;

		AddCasePathClip1 ( posFrom, posTo, posY, 30.0f, true, PathAreaType.None, true );
	}

	private void AddCasePathClip1( Vector3 startPos, Vector3 endPos, 
		float rotateYAngle, float duration, bool bLineReverse, PathAreaType areaType, bool insertFirst = false )
	{
		PathClip pathClip = new PathClip ();
		pathClip.areaType = areaType;

		rotateYAngle = rotateYAngle < 0 ? rotateYAngle + 360.0f : (rotateYAngle > 360.0f ? rotateYAngle - 360.0f : rotateYAngle);

		// Both ends are placed at height 1.8.
		startPos.y = endPos.y = 1.8f;

		// 方向
		Vector3 theDir = Vector3.Normalize(endPos - startPos);

		// 延伸endpos，让镜头看向舞台
		endPos = endPos + theDir * 2;

		// 如果是镜头方式3/4，从后方开始
		if (MySettings.CasePreviewStyle == 3 || MySettings.CasePreviewStyle == 4) {
			startPos = startPos + theDir * 4;
		}

		float posLen = Vector3.Distance (startPos, endPos);
		// Example: a start of (0,1.8,0) and an end of (0,1.8,10) become an end of (0,1.8,12) and a
		// length of 12. In style 1 the centre point is then (7.2,1.8,1.2) and the start moves to x
		// 1. Styles 2 and 4 mirror both x offsets.
		bool isZp = endPos.z > startPos.z ? true : false;
		float xFlag = isZp ? 0.6f : -0.6f;
		if (MySettings.CasePreviewStyle == 2 || MySettings.CasePreviewStyle == 4) {
			xFlag = -xFlag;
		}

		float zFlag = isZp ? -0.9f : 0.9f;
		float x_flag = isZp ? 1.0f : -1.0f;
		if (MySettings.CasePreviewStyle == 2 || MySettings.CasePreviewStyle == 4) {
			x_flag = -x_flag;
		}

		// 计算一个新的起始点
		Vector3 centerPoint = endPos + new Vector3(xFlag * posLen, 0, zFlag * posLen);

		// 人像偏右一点
		startPos.x += x_flag;

		// 先移到指定起点处
		PathPart partStart = new PathPart ();
		partStart.type = PathAniType.MOVE;
		partStart.to = centerPoint;
		partStart.duration = 0.01f;	// 0.01表示立即执行，而不是0
		pathClip.parts.Add (partStart);

		// 后移到中途点，加参考点调整方向
		PathPart partMove = new PathPart ();
		// The camera jumps to the centre point, then curves back through the shifted start and on
		// to the extended end, facing the end the whole time.
		partMove.type = PathAniType.PATH;
		partMove.to = endPos;
		partMove.duration = duration;
		partMove.bLookat = true;
		partMove.points = new Vector3[3];
		partMove.points[0] = centerPoint;
		partMove.points[1] = startPos;
		partMove.points[2] = endPos;
		pathClip.parts.Add (partMove);

		if (pathClip.parts.Count > 0) {
			if (insertFirst) {
				m_PathClips.Insert (0, pathClip);
			} else {
				m_PathClips.Add (pathClip);
			}
		}
	}

	// func voice play here
	public void InitVoicePlay(string cname = "", string cid = "" ) {
		// No voice is set up in either Halo mode. In those modes m_voicePlay stays null, so the
		// Hall clip and the duration stretching are both skipped.
		if (!MySettings.IsHaloHotel && !MySettings.IsHaloVR) {
			m_voicePlay = new VoiceInfo ();
			StartCoroutine (m_voicePlay.InitAudioSource (cname, cid));
		}
	}

	/// <summary>
	/// Returns 0 when voice play was never set up.
	/// </summary>
	public int GetVoicePlayNum() {
		return m_voicePlay != null ? m_voicePlay.GetVoiceCount () : 0;
	}
}
