/*
 * Builds thick line segments as four-vertex quads for a UI VertexHelper, either as one solid quad
 * or as a row of dashes, and creates the vertices those quads are made of.
 */
using UnityEngine;
using UnityEngine.UI;

public class SegmentBase : ISegmentBase
{
    public virtual UIVertex[] GetQuad(Vector2 startPos, Vector2 endPos, Color color0, float lineWidth = 2)
    {
      float distactne= Vector2.Distance(endPos, startPos);
      // The half-width is split by the unit direction, and the sign flip below turns it into a
      // perpendicular offset whose y part is never negative. For (0,0)-(10,0) with width 2 the
      // corners are (0,1),(10,1),(10,-1),(0,-1); for (0,0)-(0,10) they are
      // (1,0),(1,10),(-1,10),(-1,0). Coincident points give a zero distance and NaN offsets.
      float x = lineWidth * 0.5f * (endPos.x - startPos.x)/distactne;
      float y = lineWidth * 0.5f * (endPos.y - startPos.y)/distactne;
      if (x <= 0)
      {
          x = -x;
      }
      else
      {
          y = -y;
      }
      UIVertex[] vert = new UIVertex[4];
      vert[0]= GetVertex(new Vector2(startPos.x + y, startPos.y + x), color0);
      vert[1]=GetVertex(new Vector3(endPos.x + y, endPos.y + x), color0);
      vert[2]=GetVertex(new Vector3(endPos.x - y, endPos.y - x), color0);
      vert[3]=GetVertex(new Vector3(startPos.x - y, startPos.y - x), color0);
      return vert;
    }
    public virtual UnityEngine.UI.VertexHelper GetQuad(UnityEngine.UI.VertexHelper vh, Vector2 startPos, Vector2 endPos, Color color0, float lineWidth = 2)
    {
        vh.AddUIVertexQuad(GetQuad(startPos, endPos, color0, lineWidth));
        return vh;
    }

    public virtual UnityEngine.UI.VertexHelper GetQuadDottedLine(UnityEngine.UI.VertexHelper vh, Vector2 startPos, Vector2 endPos, Color color0, float lineWidth = 2)
    {
        Vector2 dir = (endPos - startPos).normalized;
        float length = Vector2.Distance(endPos, startPos);
        float lineLength = 7;
        float lineSpace = 2;
        float peekLen = 0;
        // Dashes are 7 long with 2-unit gaps. A dash that would reach or pass the end is dropped,
        // but one that ends within the last gap is stretched to the end. For length 17 the dashes
        // are 0-7 and 9-17; for length 20 they are 0-7 and 9-16.
        while (peekLen < length)
        {
            float offset = lineLength;
            if (peekLen + lineLength >= length)
            {
                return vh;
            }
            else if (peekLen + lineLength + lineSpace >= length)
            {
                offset = length - peekLen;
            }
            Vector2 endPoint = startPos + dir * (offset);
            vh.AddUIVertexQuad(GetQuad(startPos, endPoint, color0, lineWidth));
            startPos = endPoint + dir * lineSpace;
            peekLen += lineLength + lineSpace;
        }
        return vh;
    }


    public virtual UIVertex GetVertex(Vector2 point, Color color0, Vector2 uv)
    {
        UIVertex vertex = new UIVertex
        {
            position = point,
            color = color0,
            uv0 = uv
        };
        return vertex;
    }
    /// <summary>
    /// uv0 stays at its default here, unlike the overload above.
    /// </summary>
    public virtual UIVertex GetVertex(Vector2 point, Color color0)
    {
        UIVertex vertex = new UIVertex
        {
            position = point,
            color = color0,
        };
        return vertex;
    }

}
