// Names that System (Index) and the math package (GameTime) declare too: the game means the engine's.
global using Index = Pulse.MVC.Index;
global using GameTime = Pulse.GameTime;
