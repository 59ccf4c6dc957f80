using System;
using Pulse.Components;
using Pulse.Content;
using Pulse.Events;

namespace Pulse.Scene
{
    /// <summary>
    /// Абстрактный класс интерактивных узлов.
    /// </summary>
    public abstract class AbstractButtonNode : Node
    {
		/// <summary>
		/// _down is the pressed state exposed as the Down property.
		/// </summary>
		private bool _down;
        /// <summary>
        /// Set while a touch that began inside the node keeps being followed, so moves and the
        /// release outside its bounds still reach OnTouch.
        /// </summary>
        private bool _capture;

		/// <summary>
		/// Событие долгого касания.
		/// </summary>
        public event Action LongTouched;

		/// <summary>
		/// Событие кликка.
		/// </summary>
        public event Action Clicked;

		/// <summary>
		/// Событие изменения состояния.
		/// </summary>
        public event Action<bool> StateChanged;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="game">Объект игры.</param>
        /// <param name="contentManager">Менеджер контента.</param>
        protected AbstractButtonNode(Game game, IContentManager contentManager)
            : base(game, contentManager)
        {
            _down = false;
            // Touchable by default, so DispatchEvent handles touch events unless a derived class
            // turns this off.
            IsTouchable = true;
		}

        /// <summary>
        /// Карта свойств.
        /// </summary>
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

		/// <summary>
		/// Возвращает карту свойств.
		/// </summary>
		public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        /// <summary>
        /// Регистрирует свойства в карте свойств.
        /// </summary>
        /// <param name="map">Карта свойств.</param>
        protected static PropertyMap RegisterProperties(PropertyMap map)
        {
            // Registered with a false default, and the setter goes through Down so that changing
            // it raises StateChanged.
            map.Register<AbstractButtonNode, bool>("Down", (o, v) => o.Down = v, o => o._down, false);
            // The base node properties are registered after the button's into the same map.
            return Node.RegisterProperties(map);
        }

		/// <summary>
		/// Признак нажатости.
		/// </summary>
        public bool Down
        {
            get { return _down; }
            set
            {
                // Setting the current value again raises nothing.
                if(_down != value)
                {
                    _down = value;
                    DoStateChanged(_down);
                }
            }
        }

		/// <summary>
		/// Инициирует событие изменения состояния.
		/// </summary>
        public void DoStateChanged(bool state)
        {
            if (StateChanged != null)
                StateChanged(state);
        }

		/// <summary>
		/// Инициирует событие клика.
		/// </summary>
		public void DoClick()
		{
			if (Clicked != null)
				Clicked();
		}

		/// <summary>
		/// Обрабатывает событие касания.
		/// </summary>
		/// <param name="e">Событие касания.</param>
        protected override void OnTouch(AbstractTouchEvent e)
        {
            // The base handler runs before LongTouched is raised.
            base.OnTouch(e);

			var le = e as LongTouchEvent;
			if (le != null)
			{
				if (LongTouched != null)
					LongTouched();
			}
        }

        /// <summary>
        /// Распространяет событие по дереву сцены.
        /// </summary>
        /// <param name="e">Событие.</param>
        public override void DispatchEvent(Event e)
        {
            if(IsTouchable)
            {
                var te = e as AbstractTouchEvent;

                if(te != null)
                {
                    var touched = IsInPoint(te.Touch.Location);

                    // Only the start of a touch or a long touch inside the bounds starts capture;
                    // a move that enters the node does not.
                    if(te is TouchEvent || te is LongTouchEvent)
                    {
                        if(touched)
                        {
                            _capture = true;
                        }
                    }

                    if(_capture)
                    {
                        OnTouch(te);

                        // Capture ends after OnTouch has seen the up or cancel event, so the
                        // release still reaches the button.
                        if(te is UpEvent || te is CancelTouchEvent)
                        {
                            _capture = false;
                        }
                    }

					// Independent of capture: any touch event inside the bounds goes to
					// DoTouchEvent, even with no capture.
					if (touched)
						DoTouchEvent(te);
                }
            }
        }
    }
}
