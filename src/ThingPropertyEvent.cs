/*
 * Defines a UnityEvent whose listeners receive a Transform argument.
 */
using UnityEngine;
using UnityEngine.Events;

public class ThingPropertyEvent : UnityEvent<Transform>
{
    
}
