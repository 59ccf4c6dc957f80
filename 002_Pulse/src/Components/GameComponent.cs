using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Pulse;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using System.Diagnostics;

namespace Pulse.Components
{
    public class GameComponent : IReflectComponent, IDrawable, IUpdateable, IDisposable {
		[Flags]
		public enum GameComponentState {
			/// <summary>
			/// Each state is a separate bit, so several can be combined in _states. For example,
			/// Active | Visible gives 3.
			/// </summary>
			Active		= 1 << 0,
			Visible		= 1 << 1,
			Initialized	= 1 << 2,
			Disposed	= 1 << 3
		}

		// destructor/finalizer --- implements C++ styled destructor syntax (will call dispose pattern with disposing false)
		~GameComponent() {
			// The finalizer path never calls Deinitialize, and Dispose(false) leaves the collector
			// untouched.
			Dispose(false);
		}

		/// <summary>
		/// Runs once: later calls skip everything because the Disposed flag is set last.
		/// Deinitialize runs before Dispose(true), so OnDeinitialize still sees owned objects
		/// before the collector disposes them.
		/// </summary>
		public void Dispose() {
			if(!IsDisposed) {
				System.GC.SuppressFinalize(this);
				Deinitialize();
				Dispose(true);
				_states |= GameComponentState.Disposed;
			}
		}		

		// IsDisposed

		public bool IsDisposed {
			get {
				return (_states & GameComponentState.Disposed) != 0; 
			}
		}

		// GraphicsDevice

		public IGraphicsDevice GraphicsDevice {
			get { return Game.GraphicsDevice; }
		}

		// RenderSupport -------- mainly required for shader rendering (buffering) --------

		public RenderSupport RenderSupport {
			get { return Game.RenderSupport; }
		}
		
		// IsInitialized

		public bool IsInitialized {
			get {
				return (_states & GameComponentState.Initialized) != 0; 
			}
		}
		
		// Initialize
		
		// the actual initialization occures in the derived OnInitialize methods

		public void Initialize() {
			if(!IsInitialized) {
				// The flag is set before OnInitialize, so a nested Initialize call from inside it
				// does nothing. If OnInitialize throws, the component still counts as initialized.
				_states |= GameComponentState.Initialized;
				OnInitialize();
			}
		}
		
		// Deinitialize

		public void Deinitialize() {
			if(IsInitialized) {
				// OnDeinitialize runs while IsInitialized is still true. The flag is cleared only
				// after it returns.
				OnDeinitialize();
				_states &= ~GameComponentState.Initialized;
			}
		}


		// InGame

		public bool InGame() {
			return Game.HasComponent(this);
		}

		// VerifyInGame

		public void VerifyInGame() {
			if (InGame()) {
				throw new InvalidOperationException("component in Game");
			}
		}

		// ConditionalDebugVerifyInGame

		[Conditional("DEBUG")]
		public void ConditionalDebugVerifyInGame() {
			VerifyInGame();
		}

		// CheckAccess

		public bool CheckAccess() {
			// during the construction phase access (same thread) is permitted
			if (Game.HasComponent(this)) {
				// Once the component is in the Game, only the game thread passes this check.
				// Before it is added, any thread does.
				return Environment.CurrentManagedThreadId == Game.Platform.GameThreadEnvironment.ManagedThreadId;
			} else {
				return true;
			}
		}

		// VerifyAccess

		public void VerifyAccess() {
			if (!CheckAccess()) {
				throw new InvalidOperationException("access from non ui thread to component which already in Game");
			}
		}

		// ConditionalDebugVerifyAccess

		[Conditional("DEBUG")]
		public void ConditionalDebugVerifyAccess() {
			VerifyAccess();
		}


		// OnInitialize

		protected virtual void OnInitialize() {}

		// OnDeinitialize

		protected virtual void OnDeinitialize() {}



		/// <summary>
		/// add ownership to game object using disposing method
		/// </summary>
		public T AddOwnerhip<T>(T obj) where T : IDisposable {
			// The object is tied to this component in the game's collector, so Dispose() on this
			// component disposes it. RemoveOwnership undoes this.
			return Game.DisposeCollector.Add<T>(this, obj);
		}

		/// <summary>
		/// remove ownership from game object
		/// </summary>
		public T RemoveOwnership<T>(T obj) where T : IDisposable {
			return Game.DisposeCollector.Remove<T>(this, obj);
		}
		
		// Dispose pattern ---- implements basic logic for derived types ----

		protected virtual void Dispose(bool disposing) {
			// Only the explicit Dispose() path releases the objects registered through
			// AddOwnerhip.
			if(disposing) {
				Game.DisposeCollector.DisposeAndRemove(this);
			}			
		}

		
		/// <summary> Reflect all fields of games objects to support a more advanced
		/// XML based streaming method. All objects in an XML scene populated by their
		/// XML declaration will always inherit from IReflectComponent interface and
		/// are therefore ready to reader the PropertyMap and MethodMap reflections.
		/// </summary>
		public virtual PropertyMap GetPropertyMap() {
			// This returns the map shared by all GameComponent instances. A type with its own
			// registrations must override this to return its own map.
			return PropertyMap;
		}
		public virtual MethodMap GetMethodMap() {
			return MethodMap;
		}

		// about complete type specific reflections
		public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());
		public static readonly MethodMap MethodMap = RegisterMethods(new MethodMap());

		// base methods/fields reflection in class
		protected static PropertyMap RegisterProperties(PropertyMap map) {

			// register the Id reflection
			map.Register("Id",
				(GameComponent o, string v)	=> { o.Id = v;			},
				(GameComponent o)			=> { return o.Id;		},
				null );

			map.Register("Visible",
			             (GameComponent o, bool v) => { o.Visible = v;			},
			             (GameComponent o)			=> { return o.Visible;	},
			             true );

			map.Register("DrawOrder",
			             (GameComponent o, int v)	=> { o.DrawOrder = v;	},
			             (GameComponent o)			=> { return o._drawOrder;},
			             0 );

			map.Register("Active",
			             (GameComponent o, bool v) => { o.Active = v;			},
			             (GameComponent o)			=> { return o.Active;	},
			             true );
			
			map.Register("UpdateOrder",
			             (GameComponent o, int v)	=> { o.UpdateOrder = v;	},
			             (GameComponent o)			=> { return o._updateOrder;},
			             0 );

			map.Register("Hidden",
				         (GameComponent o, bool v) => { o.Hidden = v;			},
				         (GameComponent o)			=> { return o.Hidden;	},
				         false );

			// return early init map for class init conclusion
			return map;
		}

		// base methods/fields reflection in class
		protected static MethodMap RegisterMethods(MethodMap map) {

			// return early init map for class init conclusion
			return map;
		}


		/// <summary>
		/// Important member... unique for all Identfyable components/objects.
		/// </summary>
		public string Id;

		private int _drawOrder;
		private int _updateOrder;




		public GameComponent( Game game ) {
			Game = game;
			// A new component is active and visible but not initialized. This matches the defaults
			// registered for Visible, Active and Hidden.
			_states = GameComponentState.Active | GameComponentState.Visible;
		}

		private GameComponentState _states;
		public readonly Game Game;

		/// <summary>
		/// User only if true. Game object is not rendered if visible is false.
		/// </summary>
		public virtual bool Hidden {
			// True only when both flags are off. Visible false with Active true counts as not
			// hidden.
			get { return !Visible && !Active; }
			set {
				// Visible is set before Active, so VisibleChanged fires before ActiveChanged.
				// Setting false turns both on.
				Visible = !value;
				Active = !value;
			}
		}



		public event Action<IUpdateable>	UpdateOrderChanged;
		public event Action<IUpdateable>	ActiveChanged;

		/// <summary>
		/// The update method will be called when the Game engine is up and running.
		/// Does nothing per default to avoid buildin costs. There is no need for
		/// objects/types which have no time based update beheavior to waste rendering
		/// time. The engine is mainly supporting an event based architecture.
		/// </summary>
		/// <param name="time"></param>
		public virtual void Update( GameTime time ) {}

		/// <summary>
		/// Return the current update state of the object. If active returns true, otherwise
		/// false. A game component in none active state will not be updated and is temporarily
		/// removed from game components update list. Potentially new components is getting added
		/// what is possible but removal is proposebly not thread safe alternatively remove the
		/// component from the gui thread in an initialization or event driven way.
		/// </summary>
		public bool Active {
			get { return (_states & GameComponentState.Active) != 0; }
			set {
				// The new state is built on a copy so it can be compared with the old one.
				// ActiveChanged fires only on a real change.
				var state = _states;

				if(value) {
					state |= GameComponentState.Active;
				} else {
					state &= ~GameComponentState.Active;
				}
				if(_states != state) {
					_states = state;
					OnActiveChanged();
				}
			}
		}

		/// <summary>
		/// Main function for triggering a state valid event. If enabled is true or visible is true, etc. Most functionallity requires a valid initialized enabled state.
		/// For that reason many methods are protected unless it is necessary to modifie them from anywhere. The updates ensure a valid message being send through
		/// the system. Advanced behavior could list all changed scene objects and only update unique ones.
		/// </summary>
		protected virtual void OnActiveChanged() {
			if(ActiveChanged != null) {
				ActiveChanged( this );
			}
		}

		public int UpdateOrder {
			get { return _updateOrder; }
			set {
				// Assigning the current value raises no UpdateOrderChanged.
				if(_updateOrder != value) {
					_updateOrder = value;
					if(UpdateOrderChanged != null) {
						UpdateOrderChanged( this );
					}
				}
			}
		}

		
		public event Action<IDrawable>		DrawOrderChanged;
		public event Action<IDrawable>		VisibleChanged;

		/// <summary>
		/// Draw default to no behavior. Similar to Update method but requires a renderer component refering configuration
		/// for that reason all geometry must be buffered by a change of the shader. Interspersing states changes are forbidden
		/// because geometry should ne issued in a buffered and merged form. Even interspersing shader required for material
		/// is therefore forbidden using buffered geometry.
		/// 
		/// OpenGL limitations, none thread safe. Game loop is single threaded.
		/// </summary>
		/// <param name="time"></param>
		public virtual void Draw( GameTime time, Batcher batcher ) {}
	
		public bool Visible {
			get { return (_states & GameComponentState.Visible) != 0; }
			set {
				var state = _states;
				if(value) {
					state |= GameComponentState.Visible;
				} else {
					state &= ~GameComponentState.Visible;
				}
				if(_states != state) {
					_states = state;
					if(VisibleChanged != null) {
						VisibleChanged( this );
					}
				}
			}
		}

		public int DrawOrder {
			get { return _drawOrder; }
			set {
				// Assigning the current value raises no DrawOrderChanged.
				if(_drawOrder != value) {
					_drawOrder = value;
					if(DrawOrderChanged != null) {
						DrawOrderChanged( this );
					}
				}
			}
		}	
	}
}
