/*
 * Attribute carrying an integer order; TransportLayer is tagged with -1000.
 */
using System;

public class ScriptOrder : Attribute
{
    public int order;
    public ScriptOrder(int order)
    {
        this.order = order;
    }
}
