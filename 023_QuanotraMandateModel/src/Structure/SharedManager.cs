/*
 * Holds the machine-list logic behind SharedInfoEx: it splits the machines into the one matching a
 * given id and the rest, and it produces SharedInfo values with a machine appended or replaced.
 * Every change builds a fresh list and passes it through SharedInfo.With, so the input is never
 * mutated, and an unchanged list returns the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Quanotra.Mandate.Model.Structure
{
    internal class SharedManager
    {
        //
        // Liste des machines distantes associées
        //

        public static List<MachineInfo> GetRemoteMachine(SharedInfo shared, Guid localMachineId)
        {

            // Empty when no other machine exists; every entry that carries the local id is left
            // out, duplicates included.
            return shared
              .Machines
              .Where(m => m.MachineId != localMachineId)?
              .ToList() ?? new List<MachineInfo>();
        }
        //
        // Retourne une machine partagée associée à localMachineId
        //

        public static MachineInfo GetLocalMachine(SharedInfo shared, Guid localMachineId)
        {
            //
            // On recherche la machine locale:  memId 
            //

            var machine = shared
              .Machines
              .Where(m => m.MachineId == localMachineId)
              .FirstOrDefault();

            //
            // On controle le hostname!
            //

            var localHost = System.Environment.MachineName;

            // Only when the stored host name differs from this computer's name is the
            // UpdateHostName result returned instead; the shared list itself is left unchanged.
            if ((machine != null) && (!machine.HostName.Equals(localHost)))
            {
                return machine.UpdateHostName(localHost);
            }

            return machine;
        }

        //
        // Ajout d'une nouvelle machine às la liste déjà existante
        //

        public static SharedInfo AddMachineToShared(MachineInfo machine, SharedInfo shared)
        {
            // Appends without checking for an existing MachineId, so adding the same machine twice
            // gives two entries.
            var machines = new List<MachineInfo>();
            machines.AddRange(shared.Machines);

            machines.Add(machine);
            return shared.With(machines);
        }

        public static SharedInfo UpdateMachineIntoShared(MachineInfo updatedMachine, SharedInfo shared)
        {
            var machines = new List<MachineInfo>();

            // Replaces every entry whose id matches and keeps the order; if none match, the list
            // is element-wise equal and With returns the original instance.
            foreach (var machine in shared.Machines)
            {
                machines.Add((machine.MachineId == updatedMachine.MachineId) ? updatedMachine : machine);
            }

            return shared.With(machines);
        }


    }
}
