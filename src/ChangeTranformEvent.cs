/*
 * Declares a Unity event type whose listeners receive a Transform argument.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Xml.Serialization;
using UnityEngine.UI;
using UnityEngine.Events;

public class ChangeTranformEvent : UnityEvent<Transform>
{

}
