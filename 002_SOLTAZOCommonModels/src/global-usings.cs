global using System;
global using System.Collections.Generic;
global using System.IO;
global using System.Linq;
global using System.Runtime.ExceptionServices;
global using System.Threading;

global using MathNet.Numerics.LinearAlgebra;
