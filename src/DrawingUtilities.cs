using UnityEngine;

  public static class DrawingUtilities
  {
      /// <summary>
      /// Draws pass 0 of the material as a quad over the whole 0..1 ortho space, tinted with the
      /// colour at the given alpha.
      /// </summary>
      public static void DrawQuad( Material aMaterial, Color aColor, float aAlpha) {
          // Color is a struct, so the caller's colour keeps its own alpha.
          aColor.a = aAlpha;
          aMaterial.SetPass(0);
          // Push and pop keep the ortho projection from leaking into later GL drawing.
          GL.PushMatrix();
          GL.LoadOrtho(); // Note: I'm using ortho to avoid having to take into account the camera's aspect ratio in this example.
  GL.Begin(GL.QUADS);
          GL.Color(aColor);
          GL.Vertex3(0,0 , -1F);
          GL.Vertex3(0,1 , -1F);
          GL.Vertex3 (1, 1, -1F);
          GL.Vertex3 (1, 0, -1F); 
          GL.End();
          GL.PopMatrix();
      }
  }
