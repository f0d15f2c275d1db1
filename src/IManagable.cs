/*
 * Declares four parameterless void methods every implementing type must provide.
 */
using UnityEngine;

public interface IManagable {
    public void Initialize();
    public void PostInitialize();
    public void Refresh();
    public void PhysicsRefresh();
}
