// Stands in for android.view's View, ViewGroup, SurfaceView and the surface holder of Xamarin's
// Mono.Android. A view keeps its parent, focus flags and system UI flags; a surface view's holder
// keeps its fixed size and its one surface.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views.InputMethods;

namespace Android.Views
{
	[Register("android/view/ViewParent")]
	public interface IViewParent : IJavaObject
	{
	}

	[Register("android/view/View")]
	public class View : Java.Lang.Object
	{
		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; private set; }
		public IViewParent Parent { get; internal set; }
		public bool Focusable { get; set; }
		public bool FocusableInTouchMode { get; set; }
		public StatusBarVisibility SystemUiVisibility { get; set; }

		/// <summary>
		/// The token of the window the view is attached to; null while it is attached to none.
		/// </summary>
		public Android.OS.IBinder WindowToken
		{
			get
			{
				IViewParent parent = Parent;
				while (parent is View && !(parent is Window.DecorViewGroup))
				{
					parent = ((View)parent).Parent;
				}
				var decor = parent as Window.DecorViewGroup;
				return decor == null ? null : decor.Token;
			}
		}

		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension(0, 0);
		}

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
		}

		protected virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
		}

		/// <summary>
		/// A plain view takes no text input.
		/// </summary>
		public virtual IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
		{
			return null;
		}

		public virtual bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
		{
			return false;
		}
	}

	[Register("android/view/ViewGroup")]
	public class ViewGroup : View, IViewParent
	{
		private readonly List<View> _children = new List<View>();

		public ViewGroup(Context context)
			: base(context)
		{
		}

		public int ChildCount
		{
			get { return _children.Count; }
		}

		public View GetChildAt(int index)
		{
			return index >= 0 && index < _children.Count ? _children[index] : null;
		}

		public void AddView(View child)
		{
			if (child.Parent != null)
			{
				throw new InvalidOperationException("The specified child already has a parent.");
			}
			_children.Add(child);
			child.Parent = this;
		}

		public void RemoveView(View view)
		{
			if (_children.Remove(view))
			{
				view.Parent = null;
			}
		}

		public void RemoveAllViews()
		{
			foreach (var child in _children)
			{
				child.Parent = null;
			}
			_children.Clear();
		}
	}

	[Register("android/view/Surface")]
	public class Surface : Java.Lang.Object
	{
		/// <summary>
		/// True while the window system holds a buffer for it.
		/// </summary>
		public bool IsValid { get; internal set; }
	}

	[Register("android/view/SurfaceHolder$Callback")]
	public interface ISurfaceHolderCallback : IJavaObject
	{
	}

	[Register("android/view/SurfaceHolder")]
	public interface ISurfaceHolder : IJavaObject
	{
		Surface Surface { get; }
		void AddCallback(ISurfaceHolderCallback callback);
		void SetFixedSize(int width, int height);
	}

	[Register("android/view/SurfaceView")]
	public class SurfaceView : View
	{
		private readonly SurfaceHolder _holder = new SurfaceHolder();

		public SurfaceView(Context context)
			: base(context)
		{
		}

		public ISurfaceHolder Holder
		{
			get { return _holder; }
		}

		/// <summary>
		/// The size of the surface's buffer: the holder's fixed size, or the screen's where none is set.
		/// </summary>
		internal Android.Graphics.Point SurfaceSize
		{
			get
			{
				var size = new Android.Graphics.Point();
				Display.Default.GetRealSize(size);
				return _holder.FixedWidth > 0 ? new Android.Graphics.Point(_holder.FixedWidth, _holder.FixedHeight) : size;
			}
		}

		private sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
		{
			private readonly Surface _surface = new Surface();

			public Surface Surface
			{
				get { return _surface; }
			}

			public int FixedWidth { get; private set; }
			public int FixedHeight { get; private set; }

			public void AddCallback(ISurfaceHolderCallback callback)
			{
			}

			public void SetFixedSize(int width, int height)
			{
				FixedWidth = width;
				FixedHeight = height;
			}
		}
	}
}
