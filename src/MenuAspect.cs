/*
 * Maps a rect laid out in one context rect into another. The rect is first moved so its anchor
 * point keeps the same relative position within the context. It is then scaled about that anchor
 * by factors that the AspectType chooses.
 */
using UnityEngine;

[System.Serializable]
public class AspectSettings {
	public AspectType aspectType = AspectType.scaleWidth;
}

[System.Serializable]
public class Aspect {

	public AnchorSettings anchor = new AnchorSettings();
	public AspectSettings aspect = new AspectSettings();

	public static Vector2 TransformToRect(Vector2 vec, Rect bbx)
	{
		// Expresses vec as a fraction of bbx, so (150,50) in (100,0,200,100) gives (0.25,0.5).
		// TransformFromRect is its inverse.
		Vector2 result = new Vector2(
					(vec.x - bbx.x) / bbx.width,
					(vec.y - bbx.y) / bbx.height
		);

		return result;
	}

	public static Vector2 TransformFromRect(Vector2 vec, Rect bbx)
	{
		Vector2 result = new Vector2(
					(bbx.x + vec.x * bbx.width),
					(bbx.y + vec.y * bbx.height)
		);

		return result;
	}

	public Vector2 GetAnchorPointOffset(
			Rect oldPixelRect, Rect oldContext,
			Rect newContext)
	{
		// Example: with anchor x 0 on a rect at x 100 and the context width going from 400 to 800,
		// the fraction 0.25 maps to 200, so the offset is 100.
		Vector2 anchorPx = TransformFromRect(
						anchor.anchorPoint,
						oldPixelRect);

		Vector2 anchorOnOldContext = TransformToRect(anchorPx,
						oldContext);
		Vector2 newAnchorPx = TransformFromRect(anchorOnOldContext,
						newContext);

		return newAnchorPx - anchorPx;
	}

	private Vector2 GetScaleMultiplier(AspectType type,
					Rect oldPixelRect, Rect oldContext,
					Rect newContext)
	{
		Vector2 result = new Vector2(1, 1);
		float aspectRatio = oldPixelRect.width / oldPixelRect.height;
		switch (type)
		{
			case AspectType.scaleWithResolution:
				/* Scale with the resolution */
				result.x = newContext.width / oldContext.width;
				result.y = newContext.height / oldContext.height;
				break;
			case AspectType.keepPixelSize:
				/* Do nothing */
				break;
			case AspectType.scaleWidth:
				/* Scale proportional to width */
				result.x = newContext.width / oldContext.width;
				// This reduces to result.x, so the rect scales uniformly by the width ratio and
				// keeps its aspect ratio. scaleHeight likewise sets x equal to y.
				result.y =
					oldPixelRect.width * result.x / aspectRatio /
						oldPixelRect.height;
				break;
			case AspectType.scaleHeight:
				/* Scale proportional to height */
				result.y = newContext.height / oldContext.height;
				result.x = oldPixelRect.height * result.y *
					aspectRatio / oldPixelRect.width;
				break;
			case AspectType.scaleHeightOnly:
				/* Scale only with the height */
				result.y = newContext.height / oldContext.height;
				break;
			case AspectType.scaleWidthOnly:
				/* Scale only with the width */
				result.x = newContext.width / oldContext.width;
				break;
		}
		return result;
	}

	private Rect ScaleAroundAnchor(Rect r, Vector2 scale)
	{
		// Shifting by the anchor fraction keeps the anchor point fixed. With anchor 0.5, width 100
		// and scale 2, x moves left by 50 and the width becomes 200.
		r.x -= anchor.anchorPoint.x * (r.width * (scale.x - 1.0f));
		r.y -= anchor.anchorPoint.y * (r.height * (scale.y - 1.0f));
		r.width *= scale.x;
		r.height *= scale.y;
		return r;
	}

	public Rect ConvertRectToNewContext(Rect oldPixelRect, Rect oldContext,
					 Rect newContext)
	{
		Rect result = oldPixelRect;
		Vector2 newAnchorOffset = GetAnchorPointOffset(oldPixelRect,
				oldContext, newContext);
		result.x += newAnchorOffset.x;
		result.y += newAnchorOffset.y;
		// Scaling runs after the move, so the anchor is already in its new place and stays there.
		Vector2 scaleMultiplier = GetScaleMultiplier(aspect.aspectType,
				oldPixelRect, oldContext, newContext);
		result = ScaleAroundAnchor(result, scaleMultiplier);
		return result;
	}
}
