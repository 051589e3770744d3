namespace Rewired {

    /// <summary>
    /// The foot pedals for flight simulation game joysticks which have 2 pedals and a slide.
    /// </summary>
    public interface IFlightPedalsTemplate : IControllerTemplate {
    
        /// <summary>The left foot pedal axis. [0 to 1]</summary>
        IControllerTemplateAxis leftPedal { get; }
    
        /// <summary>The right foot pedal axis. [0 to 1]</summary>
        IControllerTemplateAxis rightPedal { get; }
    
        /// <summary>The slider axis between the pedals. [-1 to 1] or [0 to 1]</summary>
        IControllerTemplateAxis slide { get; }
    }
}
