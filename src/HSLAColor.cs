/*
 * Converts between Unity RGB colors and hue, saturation, lightness and alpha, with hue as a
 * fraction of the color circle. The Color constructor derives HSL and ToRGB rebuilds RGB. The
 * setters wrap hue and clamp the rest to 0..1, but the four-value constructor clamps only through
 * the hue setter.
 */
using UnityEngine;

public struct HSLAColor {
	float h,s,l,a;
	
	/// <summary>
	/// The property setter can run only after this() has assigned every field.
	/// </summary>
	public HSLAColor(float hue, float saturation, float lightness, float alpha) : this() {
		this.hue = hue;
		this.s = saturation;
		this.l = lightness;
		this.a = alpha;
	}
	
	public HSLAColor(Color c) {
		float max = Mathf.Max(Mathf.Max(c.r, c.g), c.b);
		float min = Mathf.Min(Mathf.Min(c.r, c.g), c.b);
		
		l = (max + min)*0.5f;
		
		if (max == min) {
			s = 0f;
			h = 0f;
			a = c.a;
			return;
		}
		
		if (l < 0.5f) {
			s = (max-min)/(max+min);
		} else {
			s = (max-min)/(2-max-min);
		}
		
		if (c.r == max) {
			h = (c.g-c.b)/(max-min);
		} else if (c.g == max) {
			h = 2 + (c.b-c.r)/(max-min);
		} else if (c.b == max) {
			h = 4 + (c.r-c.g)/(max-min);
		} else {
			h = 0.5f;
		}
		// Hue is found in sixths and then normalized. For example, (1,0,0.5) gives -0.5/6, and
		// adding 1 makes it about 0.917.
		h /= 6;
		if (h < 0f) h += 1f;
		
		a = c.a;
	}
	
	public float hue {
		get {
			return h;
		}
		set {
			h = value;
			// C# % keeps the sign, so -0.25 becomes 0.75.
			h = h % 1f;
			if (h < 0f) h = 1f+h;
		}
	}
	
	public float saturation {
		get {
			return s;
		}
		set {
			s = Mathf.Clamp01(value);
		}
	}
	
	public float lightness {
		get {
			return l;
		}
		set {
			l = Mathf.Clamp01(value);
		}
	}
	
	public float alpha {
		get {
			return a;
		}
		set {
			a = Mathf.Clamp01(value);
		}
	}
	
	public Color ToRGB()
	{
		Color retCol = Color.black;
		if (s==0.0)
		{
			//grayscale
			return new Color(l, l, l, a);
		}
		
		float temp1,temp2;
		
		if (l < 0.5f) {
			temp2 = l * (1f + s);
		} else {
			temp2 = l + s - l * s;
		}
		
		temp1 = 2.0f * l - temp2;
		
		// Each channel samples the hue a third of the circle apart, wrapped into 0..1.
		retCol.r = h + 0.33333333f;
		retCol.g = h;
		retCol.b = h - 0.33333333f;
		if (retCol.b < 0.0f) { retCol.b = retCol.b+1.0f; }
		if (retCol.r > 1.0f) { retCol.r = retCol.r-1.0f; }
		
		for (int i=0; i<3; i++) {
			if (6.0f*retCol[i] < 1.0f) {
				retCol[i] = temp1+(temp2-temp1)*6.0f*retCol[i];
			} else if (2.0f*retCol[i] < 1) {
				retCol[i] = temp2;
			} else if (3.0f*retCol[i] < 2) {
				retCol[i] = temp1 + (temp2-temp1)*(0.66666666f-retCol[i])*6.0f;
			} else {
				retCol[i] = temp1;
			}
		}
		retCol.a = a;
		return retCol;
	}
	
}
