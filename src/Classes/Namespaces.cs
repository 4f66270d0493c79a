// Namespaces that pages name in a using and take nothing from.
namespace DataAccessLayer { }
namespace BusinessLogicLayer { }
namespace EntityLayer.CommonELS { }
