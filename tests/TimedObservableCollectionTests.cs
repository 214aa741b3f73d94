/*
 * Tests a collection whose items expire after a default lifetime of 100 ms and then become Timed.
 * An item created with true as the second argument stays untimed, and so does one with its own
 * lifetime of one hour. Close makes an item Timed at once, and ClearTimeds removes every Timed
 * item and keeps the rest in order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Almeto.Collections;
using Xunit;

namespace Tests
{
    public class TimedObservableCollectionTests
    {
        [Fact]
        public void ItensExpiramNoSeuTempoMenosOsFixosEClearTimedsOsRemove()
        {
            var colecao = new TimedObservableCollection<string>(TimeSpan.FromMilliseconds(100));
            var fixo = new TimedItem<string>("fixo", true);
            var proprio = new TimedItem<string>("próprio") { TimeSpan = TimeSpan.FromHours(1) };
            var fechado = new TimedItem<string>("fechado") { TimeSpan = TimeSpan.FromHours(1) };
            // A plain string is wrapped in an item that uses the collection's 100 ms lifetime.
            colecao.Add("comum");
            colecao.Add(fixo);
            colecao.Add(proprio);
            colecao.Add(fechado);
            var propriedades = new List<string>();
            colecao[0].PropertyChanged += (s, e) => propriedades.Add(e.PropertyName);

            // Close makes this item Timed without waiting for its hour.
            fechado.Close();
            var relogio = Stopwatch.StartNew();
            // Polls for up to 10 s until the plain item raises its first change.
            while (propriedades.Count == 0 && relogio.Elapsed < TimeSpan.FromSeconds(10))
                Thread.Sleep(20);

            Assert.True(colecao[0].Timed);
            // Expiring raises exactly one notification, for "Timed".
            Assert.Equal(new[] { "Timed" }, propriedades);
            Assert.False(fixo.Timed);
            Assert.False(proprio.Timed);
            Assert.True(fechado.Timed);

            colecao.ClearTimeds();

            Assert.Equal(new[] { "fixo", "próprio" }, colecao.Select(n => n.Content));
        }
    }
}
