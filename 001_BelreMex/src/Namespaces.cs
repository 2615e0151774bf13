// Namespaces that files import but that hold no type of their own.
namespace BelreMex.Effects { }
namespace BelreMex.Maps { }
namespace BelreMex.Models { }
namespace BelreMex.Models.Data.Response { }
namespace BelreMex.Pages.Web { }
namespace BelreMex.Resx { }
namespace BelreMex.Tools { }
namespace BelreMex.Utility { }
