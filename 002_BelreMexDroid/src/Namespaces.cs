// Namespaces that files import but that hold no type of their own.
namespace BelreMex.FrontCommon { }
namespace BelreMex.FrontLog { }
