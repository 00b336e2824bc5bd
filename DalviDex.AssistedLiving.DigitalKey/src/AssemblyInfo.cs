using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DalviDex.StandaloneMobileANH")]
