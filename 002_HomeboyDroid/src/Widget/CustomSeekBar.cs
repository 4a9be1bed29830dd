/*
 * Extends the seek bar to draw a filled circle above the thumb, labelled with the progress plus
 * MarkerOffset. The marker is drawn only when the bar is enabled and MarkerEnabled is true. It
 * then appears while a finger is down, or all the time when AlwaysShowMarker is set, and both
 * flags can come from XML attributes. OnTouchEvent sets the finger-down flag that OnDraw reads.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Text;
using Math = System.Math;

namespace Homeboy.Droid.Widget
{
	public class CustomSeekBar : SeekBar
	{
		private Paint markerPaint;
		private TextPaint textPaint;
		private bool isMarkerVisible;
		private bool isMarkerEnabled;
		private bool alwaysShowMarker;
		private int markerOffset;

		public CustomSeekBar(Context context)
			: this(context, null)
		{

		}

		/// <summary>
		/// Passes the platform seek bar style attribute as defStyle, so a bar inflated from XML
		/// keeps the standard seek bar look.
		/// </summary>
		public CustomSeekBar(Context context, IAttributeSet attrs)
			 : this(context, attrs, Android.Resource.Attribute.SeekBarStyle)
		{

		}

		public CustomSeekBar(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			// The typed array is recycled in the finally block even if reading throws. Both flags
			// default to false when their attributes are absent.
			var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomSeekBar, 0, 0);
			try
			{
				MarkerEnabled = a.GetBoolean(Resource.Styleable.CustomSeekBar_markerEnabled, false);
				AlwaysShowMarker = a.GetBoolean(Resource.Styleable.CustomSeekBar_alwaysShowMarker, false);
			}
			finally
			{
				a.Recycle();
			}

			markerPaint = new Paint();
			markerPaint.Color = Color.ParseColor("#536DFE");
			markerPaint.SetStyle(Paint.Style.Fill);
			markerPaint.AntiAlias = true;

			textPaint = new TextPaint();
			textPaint.Color = Color.White;
			textPaint.TextSize = Resources.GetDimensionPixelSize(Resource.Dimension.thermostat_mode_button_text_size);
			textPaint.SetTypeface(Typeface.Default);
			textPaint.TextAlign = Paint.Align.Center;
		}

		public bool MarkerEnabled
		{
			get { return isMarkerEnabled; }
			set
			{
				isMarkerEnabled = value;
			}
		}

		public bool AlwaysShowMarker
		{
			get { return alwaysShowMarker; }
			set { alwaysShowMarker = value; }
		}

		public int MarkerOffset
		{
			get { return markerOffset; }
			set { markerOffset = value; }
		}

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);
			if (!Enabled || !isMarkerEnabled)
			{
				return;
			}

			if (isMarkerVisible || alwaysShowMarker)
			{
				// the marker shows the progress shifted by the configured offset
				var value = (Progress + markerOffset).ToString();
				var textBounds = new Rect();
				textPaint.GetTextBounds(value, 0, value.Length, textBounds);

				// the marker is centered horizontally on the thumb's drawable bounds
				float cx = Thumb.Bounds.ExactCenterX() + ThumbOffset;
				// halfY is the view's vertical center pushed down by half the text height. For a
				// 100 px tall view and 20 px text it is 60.
				float halfY = Height / 2f + textBounds.Height() / 2f;

				// lift the circle above the seek bar
				float convertedCx = cx - 7f;
				float convertedHalfY = halfY - 65f;

				// The text uses the same x as the circle but a baseline 13 px lower (65 minus 52).
				// Center alignment then places the label over the circle's center.
				float convertedCircleX = cx - 7;
				float convertedY = halfY - 52f;

				float defCircleRadius = Resources.GetDimensionPixelSize(Resource.Dimension.seekbar_circle_radius);

				canvas.DrawCircle(convertedCx, convertedHalfY, defCircleRadius, markerPaint);
				canvas.DrawText(value, convertedCircleX, convertedY, textPaint);
			}
		}

		public override bool OnTouchEvent(MotionEvent me)
		{
			// The base call still moves the thumb. The switch only tracks whether a finger is
			// down, and Move events leave the flag unchanged.
			base.OnTouchEvent(me);
			switch (me.Action)
			{
				case MotionEventActions.Down:
					isMarkerVisible = true;
					break;
				case MotionEventActions.Up:
					isMarkerVisible = false;
					break;
				case MotionEventActions.Cancel:
					isMarkerVisible = false;
					break;
			}

			// Returning true, whatever the base returned, keeps the rest of the gesture coming to
			// this view.
			return true;
		}
	}
}
