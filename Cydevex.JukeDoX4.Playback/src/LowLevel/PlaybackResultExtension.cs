namespace Cydevex.JukeDoX4.Playback.LowLevel;
