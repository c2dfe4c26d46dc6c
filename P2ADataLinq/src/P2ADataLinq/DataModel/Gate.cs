using LinqToDB.Mapping;
using System.Windows;
using System.Windows.Controls;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
}
