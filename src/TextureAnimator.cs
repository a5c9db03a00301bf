/*
 * Plays a sprite sheet of hor × ver equal cells by scaling a renderer's main texture to one cell
 * and moving its offset frame by frame. TextureMapper turns a frame number, taken modulo the cell
 * count, into a cell position. Frame 0 is the top-left cell and numbering runs left to right, then
 * downward.
 */
using UnityEngine;

public class TextureAnimator {

		private TextureMapper mapper;

		public TextureAnimator(int hor, int ver,Renderer r)
		{
			renderer=r;
			mapper=new TextureMapper(hor,ver);
			material.mainTextureScale=new Vector2(mapper.width,mapper.height);
			SetFrame(0);
		}

		/// <summary>
		/// In the editor, sharedMaterial avoids creating material instances. At runtime, material
		/// gives this renderer its own copy.
		/// </summary>
		Material material{get {
				if (Application.isEditor)
					return renderer.sharedMaterial;
				else
					return renderer.material;
			
			}}


		private int frame;
		private Renderer renderer;

		public void SetFrame(int number)
		{
			material.mainTextureOffset=mapper.GetOffset(number);
			frame=number;
		}

		/// <summary>
		/// Wraps back to 0 after the last frame. With a 2×2 sheet, it returns true after stepping
		/// to frame 3.
		/// </summary>
		public bool NextFrame()
		{
			SetFrame((frame+1) % mapper.maxIndex);
			return frame==mapper.maxIndex-1;
		}
	}

   		public class TextureMapper {

		private int nrOfTexturesHorizontal;
		private int nrOfTexturesVertical;
		public readonly float width;
		public readonly float height;

		public TextureMapper(int hor, int ver)
		{
			nrOfTexturesHorizontal=hor;
			nrOfTexturesVertical=ver;
			width=1.0f / (nrOfTexturesHorizontal);
			height=1.0f / (nrOfTexturesVertical);
		}

		public int maxIndex{get {return nrOfTexturesHorizontal * nrOfTexturesVertical;}}

		public Vector2 GetOffset(int num)
		{
			num %= (nrOfTexturesHorizontal * nrOfTexturesVertical);
			int column = num % nrOfTexturesHorizontal;
			// Rows are counted up from the bottom of texture space. On a 4×2 sheet, frame 5 gives
			// column 1 and row 0, which is offset (0.25, 0).
			int row = nrOfTexturesVertical-1 - (num / nrOfTexturesHorizontal);
			return new Vector2(column * width, row * height);
		}

		public Rect GetRect(int num)
		{
			num %= (nrOfTexturesHorizontal * nrOfTexturesVertical);
			int column = num % nrOfTexturesHorizontal;
			int row = nrOfTexturesVertical-1 - (num / nrOfTexturesHorizontal);
			return new Rect(column*width,row*height,width,height);

		}


		/// <summary>
		/// Draws the whole texture scaled so each cell is the size of r, then scrolls the view to
		/// the cell. Here rows are counted from the top, because GUI y grows downward.
		/// </summary>
		public void RenderAsGUITexture(Rect r,int num,Texture2D tex)
		{			
			num %= (nrOfTexturesHorizontal * nrOfTexturesVertical);
			Rect vp = new Rect(0,0,r.width * nrOfTexturesHorizontal,r.height * nrOfTexturesVertical);
			
			int column = num % nrOfTexturesHorizontal;
			int row = num / nrOfTexturesHorizontal;

			float offsetX = column * width;
			float offsetY = row * height;
			Vector2 offset = new Vector2(offsetX * vp.width, offsetY * vp.height);

			GUI.BeginScrollView(r, offset, vp);			 
			GUI.DrawTexture(vp, tex);						
			GUI.EndScrollView();
		}


	}
