/*
 * Draws a flat reference grid with Unity's immediate-mode GL calls. Start turns the step sizes
 * into safe values and creates the line material. Each OnRenderObject then picks a height from the
 * camera position, fills a background quad and draws evenly spaced lines along both axes, using a
 * darker colour on every tenth unit.
 */
using UnityEngine;

public class GenteraterGrid : MonoBehaviour 
{
    float startX;
    float startY;
    Material lineMaterial;

    [HideInInspector]
    public bool showMain = true;	

    private float gridSizeX = 200;
    private float gridSizeY = 200;
    private float smallStep = 1;
    private float largeStep = 1;

    private float offsetY = -100;
    private float offsetX = -100;

    Color mainColor = new Color(220.0f / 255, 220.0f / 255, 220.0f / 255, 1.0f);
    Color subColor = new Color(232.0f / 255, 232.0f / 255, 232.0f / 255, 1.0f);
    Color heightColor = new Color(200.0f / 255, 200.0f / 255, 200.0f / 255, 1.0f);

  	void Start() 
    {
		// A zero step would stop the drawing loops from advancing, so both steps fall back to 1
		// together.
		if (smallStep == 0 || largeStep == 0)
        {
            smallStep = largeStep = 1;
        }

        // With the defaults the grid spans 200 units. The -100 offsets centre it, so with startX
        // and startY at 0 it covers -100 to 100 on X and Z.
        gridSizeX *= smallStep;
        gridSizeY *= smallStep;
        lineMaterial = new Material(Shader.Find("Unlit/Lines"));
    }
	
    float yPos = 100;

    void Update()
    {
    }

	void OnPostRender () 
    {
    }

    void OnRenderObject()
    {
        if (lineMaterial == null)
        {
            return;
        }
        lineMaterial.SetPass(0);

        // When the camera is below the floor, the grid moves to the hall's bounding height plus 4
        // so it can be seen from underneath. Otherwise it sits just under y = 0.
        if(Camera.main.transform.position.y < -0.2f)
        {
            yPos = Hall3D.bounds_3D.size.y + 4;
        }
        else
        {
            yPos = -0.2f;
        }
    
        if (showMain == true)
        {
            GL.Begin(GL.QUADS);
            GL.Color(subColor);
            GL.Vertex3(startX + offsetX, yPos, startY + offsetY);
            GL.Vertex3(startX + offsetX, yPos, gridSizeY + offsetY);
            GL.Vertex3(gridSizeX + offsetX, yPos, gridSizeY + offsetY);
            GL.Vertex3(gridSizeX + offsetX, yPos, startY + offsetY);
            GL.End();

            GL.Begin(GL.LINES);

            for (var i = 0.0f; i <= gridSizeY; i += largeStep)
            {
                // Lines at multiples of 10 (0, 10, 20, ...) take the darker heightColor, and the
                // rest use mainColor. With the default step of 1 there are 201 lines per axis.
                if (i % 10 == 0)
                {
                    GL.Color(heightColor);
                }
                else
                {
                    GL.Color(mainColor);
                }
                GL.Vertex3(startX + offsetX, yPos, i + offsetY);
                GL.Vertex3(gridSizeX + offsetX, yPos, i + offsetY);
            }

            for (var j = 0.0f; j <= gridSizeX; j += largeStep)
            {
                if (j % 10 == 0)
                {
                    GL.Color(heightColor);
                }
                else
                {
                    GL.Color(mainColor);
                }
                GL.Vertex3(startX + j + offsetX, yPos, startY + offsetY);
                GL.Vertex3(startX + j + offsetX, yPos, gridSizeY + offsetY);
            }

            GL.End();
        }
    }
}
