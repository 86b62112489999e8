// Namespaces that files import (UserFileService, Brochure) and that hold no type.
namespace Lorsavo.LorveVio.Experience.LocalUser { }
namespace Lorsavo.LorveVio.Experience.Data { }
namespace Lorsavo.LorveVio.Experience.ScriptableObjects { }
