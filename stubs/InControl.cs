// Stand-in for InControl, the game pad input kit: a device is known here by its name alone.
namespace InControl
{
    public class InputDevice
    {
        public InputDevice(string name) { Name = name; }

        public string Name { get; private set; }
    }
}
