// Names that the newer framework and the math package make ambiguous: the game means the engine's.
global using Index = Pulse.MVC.Index;
global using GameTime = Pulse.GameTime;
