/*
 * An HSL colour with hue in whole degrees and saturation, lightness and alpha as floats. The
 * constructors store values as given, while the setters clamp hue to 0–360 and the other three to
 * 0–1. The Color constructor and getRGBColor convert between RGB and HSL with the chroma-based
 * formulas.
 */
using UnityEngine;

public class ColorHsl {

	// BASE DATA
	private int _h;
	private float _s;
	private float _l;
	private float _a;

	// CTOR

	public ColorHsl() {
		this._h = 0;
		this._s = this._l = 0;
		this._a = 1;
	}

	public ColorHsl(int _h, float _s, float _l) {
		this._h = _h;
		this._s = _s;
		this._l = _l;
		this._a = 1;
	}

	public ColorHsl(int _h, float _s, float _l, float _a) : this (_h, _s, _l) {
		this._a = _a;
	}

	public ColorHsl(ColorHsl c) {
		this._h = c._h;
		this._s = c._s;
		this._l = c._l;
		this._a = c._a;
	}

	public ColorHsl(Color c) {
		this._a = c.a;

		float h0, s, l;

		// Only the max and min are taken, so the order of the channels does not matter here.
		float[] cmv = new float[] { c.r, c.b, c.g };
		float cMax = Mathf.Max(cmv);
		float cMin = Mathf.Min(cmv);
		float diff = cMax - cMin;

		l = (cMax + cMin) / 2f;

		float h_ = 0;

		// hue
		if (diff == 0)
			h_ = 0;
		else if (cMax == c.r)
			h_ = ((c.g - c.b) / diff) % 6;
		else if (cMax == c.g)
			h_ = ((c.b - c.r) / diff) + 2;
		else if (cMax == c.b)
			h_ = ((c.r - c.g) / diff) + 4;

		// Brings negative results of % back into 0–6, so that the hue lands in 0–360.
		if (h_ < 0)
			h_ += 6;

		h0 = 60 * h_;

		if (diff == 0)
			s = 0;
		else
			s = diff / (1 - Mathf.Abs(2 * l - 1));

		// The hue is cut to a whole degree, for example 59.9 becomes 59.
		this._h = (int) h0;
		this._s = s;
		this._l = l;
	}

	// ACCESSORS

	public int h { get { return _h; } 
		set {
			if (value > 360)
				value = 360;
			if (value < 0)
				value = 0;

			_h = value; 
		}
	}

	public float s { get { return _s; } 
		set {
			if (value > 1)
				value = 1;
			if (value < 0)
				value = 0;

			_s = value; 
		}
	}

	public float l { get { return _l; } 
		set {
			if (value > 1)
				value = 1;
			if (value < 0)
				value = 0;

			_l = value; 
		}
	}

	public float a { get { return _a; } 
		set {
			if (value > 1)
				value = 1;
			if (value < 0)
				value = 0;

			_a = value; 
		}
	}

	public Color getRGBColor() {
		// shortcuts
		float C = _s * (1f - Mathf.Abs(2 * _l - 1));
		float H_ = _h / 60f;
		float X = C * (1 - Mathf.Abs((H_ % 2) - 1));

		float R_ = 0, G_ = 0, B_ = 0;

		// get considered rgb
		if (H_ < 1) {
			R_ = C;
			G_ = X;
		} else if (H_ < 2) {
			R_ = X;
			G_ = C;
		} else if (H_ < 3) {
			G_ = C;
			B_ = X;
		} else if (H_ < 4) {
			G_ = X;
			B_ = C;
		} else if (H_ < 5) {
			R_ = X;
			B_ = C;
		} else if (H_ < 6) {
			R_ = C;
			B_ = X;
		}

		// M lifts every channel so the result keeps the requested lightness.
		float M = _l - 0.5f * C;

		// output
		float R = R_ + M;
		float G = G_ + M;
		float B = B_ + M;

		Color c = new Color(R, G, B, this._a);

		return c;
	}

	public override string ToString() {
		return string.Format("HSL({0:F3}, {1:F3}, {2:F3}, {3:F3})", this._h, this._s, this._l, this._a);
	}
}
