// Stand-in for the Unity engine (ParticleSystem: play state, time, and the module settings the game
// writes). No particles are simulated. Not Unity's code.
namespace UnityEngine;

public enum ParticleSystemSimulationSpace { Local, World, Custom }

public class ParticleSystem : Component
{
    MinMaxCurve lifetime = 5f, rate = 10f;
    ParticleSystemSimulationSpace space;

    public bool isPlaying { get; private set; }
    public float time { get; set; }

    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;

    // Advances the system's own clock only.
    public void Simulate(float t, bool withChildren = true, bool restart = true)
    {
        if (restart) time = 0f;
        time += t;
    }

    // Modules are structs that write through to their system, as in Unity.
    public MainModule main => new MainModule(this);
    public EmissionModule emission => new EmissionModule(this);

    public struct MainModule
    {
        readonly ParticleSystem system;
        internal MainModule(ParticleSystem system) => this.system = system;

        public MinMaxCurve startLifetime { get => system.lifetime; set => system.lifetime = value; }

        public ParticleSystemSimulationSpace simulationSpace { get => system.space; set => system.space = value; }
    }

    public struct EmissionModule
    {
        readonly ParticleSystem system;
        internal EmissionModule(ParticleSystem system) => this.system = system;

        public MinMaxCurve rateOverTime { get => system.rate; set => system.rate = value; }
    }

    public struct MinMaxCurve
    {
        public MinMaxCurve(float constant) => this.constant = constant;
        public float constant { get; set; }
        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }
}
