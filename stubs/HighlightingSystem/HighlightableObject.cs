// Stand-in for HighlightableObject (Highlighting System package): keeps the object's outline state.
using UnityEngine;

public class HighlightableObject : MonoBehaviour
{
    Color m_ConstantColor;
    bool m_Constantly;

    public void ConstantOnImmediate(Color color)
    {
        m_ConstantColor = color;
        m_Constantly = true;
    }
}
