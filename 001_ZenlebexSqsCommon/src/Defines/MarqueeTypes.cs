namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// The kind of a marquee message, sent to the marquee server as its number. Each kind's text
    /// comes from the marquee table. The names the senders use are aliases of the kind whose text
    /// takes the same parameters.
    /// </summary>
    public enum MarqueeTypes
    {
        None = 0,
        /// <summary>
        /// Player name, mission title.
        /// </summary>
        Mission = 1,
        /// <summary>
        /// Player name, item name, count.
        /// </summary>
        Item = 2,
        /// <summary>
        /// Player name, equipment name, count.
        /// </summary>
        Equip = 3,
        /// <summary>
        /// Player name, character name, stars.
        /// </summary>
        Character = 4,
        /// <summary>
        /// Player name, character name, enhance level.
        /// </summary>
        Strengthen = 5,
        /// <summary>
        /// Player name, character name, stars.
        /// </summary>
        Evolution = 6,
        /// <summary>
        /// Player name, boss name.
        /// </summary>
        Boss = 7,
        /// <summary>
        /// Player name.
        /// </summary>
        Event = 8,
        RegularMaintenance = 9,
        EmergencyMaintenance = 10,

        贏得成就 = Mission,
        DynamicMarquee = Strengthen,
        CharacterEvolution = Evolution,
        WorldBossBeat = Boss,
        ClearWorldBoss = Event,
    }
}
