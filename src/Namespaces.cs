// Namespaces that the first commit's files import while using nothing from them yet.
namespace IS.DaldeNia.Core.Data.Cache { }
namespace IS.DaldeNia.Core.Data.Consts { }
namespace IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI.CarType { }
namespace IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.Operators { }
namespace IS.DaldeNia.DAL.NSI { }
namespace IS.DaldeNia.DAL.Registration.Checkup.Interface { }
namespace IS.DaldeNia.Platform.Common { }
namespace IS.DaldeNia.Platform.DAL.Common.Interface { }
namespace IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.Operation { }
namespace IS.DaldeNia.DAL.EPGU { }
namespace IS.DaldeNia.DAL.Operation.Util { }
namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery.Operators { }
namespace IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI.Register { }
namespace IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.Register { }
namespace IS.DaldeNia.Platform.Core.Data.Interface { }
