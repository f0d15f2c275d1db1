// Stand-in for Mirror's weaver: puts at the start of each [TargetRpc] method a call to
// Mirror.NetworkBehaviour.TargetRpcHere(this, name) that returns at once unless the object's owner is
// the host's own connection. A method already woven is left as it is, so a second run changes nothing.
using System;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;

string path = args[0];
bool symbols = File.Exists(Path.ChangeExtension(path, ".pdb"));
using AssemblyDefinition assembly = AssemblyDefinition.ReadAssembly(path, new ReaderParameters { ReadWrite = true, ReadSymbols = symbols });
ModuleDefinition module = assembly.MainModule;
AssemblyNameReference mirror = module.AssemblyReferences.FirstOrDefault(r => r.Name == "Mirror");
if (mirror == null) return;

TypeReference behaviour = new TypeReference("Mirror", "NetworkBehaviour", module, mirror);
MethodReference here = new MethodReference("TargetRpcHere", module.TypeSystem.Boolean, behaviour);
here.Parameters.Add(new ParameterDefinition(behaviour));
here.Parameters.Add(new ParameterDefinition(module.TypeSystem.String));
here = module.ImportReference(here);

int woven = 0;
foreach (MethodDefinition method in module.GetTypes().SelectMany(t => t.Methods))
{
    if (!method.HasBody || !method.CustomAttributes.Any(a => a.AttributeType.FullName == "Mirror.TargetRpcAttribute")) continue;
    Collection<Instruction> body = method.Body.Instructions;
    if (body.Count > 2 && body[2].Operand is MethodReference m && m.Name == here.Name) continue;
    ILProcessor il = method.Body.GetILProcessor();
    Instruction first = body[0];
    il.InsertBefore(first, il.Create(OpCodes.Ldarg_0));
    il.InsertBefore(first, il.Create(OpCodes.Ldstr, method.Name));
    il.InsertBefore(first, il.Create(OpCodes.Call, here));
    il.InsertBefore(first, il.Create(OpCodes.Brtrue, first));
    il.InsertBefore(first, il.Create(OpCodes.Ret));
    woven++;
}
assembly.Write(new WriterParameters { WriteSymbols = symbols });
Console.WriteLine($"Mirror.Weaver: {woven} TargetRpc method(s) woven in {Path.GetFileName(path)}");
