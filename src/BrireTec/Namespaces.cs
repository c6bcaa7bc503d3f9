// Namespaces the scripts import but take nothing from. They only have to exist.
namespace BrireTec.Audio { }
namespace BrireTec.Singleton { }
namespace InteractiveMusic { }
