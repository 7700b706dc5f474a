/*
 * Replacement for the Colorx colour utility (not available here): Slerp blends two colours through
 * hue, the short way round the colour wheel, with saturation, value and alpha blended straight.
 */
using System;
using UnityEngine;

public static class Colorx {
	public static Color Slerp(Color a, Color b, float t) {
		t = Mathf.Clamp01(t);
		float ha, sa, va, hb, sb, vb;
		ToHSV(a, out ha, out sa, out va);
		ToHSV(b, out hb, out sb, out vb);
		float dh = hb - ha;
		if (dh > 0.5f) dh -= 1;
		if (dh < -0.5f) dh += 1;
		Color c = FromHSV(Mathf.Repeat(ha + dh * t, 1), sa + (sb - sa) * t, va + (vb - va) * t);
		c.a = a.a + (b.a - a.a) * t;
		return c;
	}

	static void ToHSV(Color c, out float h, out float s, out float v) {
		float max = Math.Max(c.r, Math.Max(c.g, c.b)), min = Math.Min(c.r, Math.Min(c.g, c.b)), d = max - min;
		v = max;
		s = max > 0 ? d / max : 0;
		if (d == 0) h = 0;
		else if (max == c.r) h = Mathf.Repeat((c.g - c.b) / d, 6) / 6;
		else if (max == c.g) h = ((c.b - c.r) / d + 2) / 6;
		else h = ((c.r - c.g) / d + 4) / 6;
	}

	static Color FromHSV(float h, float s, float v) {
		float i = Mathf.Floor(h * 6), f = h * 6 - i;
		float p = v * (1 - s), q = v * (1 - f * s), u = v * (1 - (1 - f) * s);
		switch ((int)i % 6) {
		case 0: return new Color(v, u, p);
		case 1: return new Color(q, v, p);
		case 2: return new Color(p, v, u);
		case 3: return new Color(p, q, v);
		case 4: return new Color(u, p, v);
		default: return new Color(v, p, q);
		}
	}
}
