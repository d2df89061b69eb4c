// Replacement for the game's customised MsgPack library: Cmd, the base class of every message.
namespace MsgPack {
    /// <summary>
    /// Base of every message class. ObjectPacker calls Create on a blank instance (no constructor
    /// run) to get the object it fills when unpacking: an override that returns a new instance gives
    /// it the constructor's defaults, one that returns this keeps the blank instance, and null (the
    /// default here) lets the packer build it with its parameterless constructor.
    /// </summary>
    public class Cmd {
        public virtual Cmd Create() {
            return null;
        }
    }
}
