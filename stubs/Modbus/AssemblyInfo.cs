// Stand-in for the NModbus4 API used by this project: the bench stand-in reuses the RTU framing.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Bench")]
