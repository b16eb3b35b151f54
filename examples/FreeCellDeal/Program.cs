/*
 * Deals one FreeCell game from a seed built from the first argument, prints the board, plays the
 * hint if it is a move, then plays automatic moves until none is left. Each move goes through the
 * supply's RunAction, which adds to the score and keeps it for undo.
 */
using System;
using System.Linq;
using Torrarex.CardLogic;
using Torrarex.Solitaire.FreeCell;

// Deals a classic numbered game, plays its hint and the automatic moves, as a front end would.
FreeCellAuthority game = new FreeCellAuthority();
game.Setup();
// With no argument the seed is "$1".
game.CardSupply.DeckSeed = "$" + (args.Length > 0 ? args[0] : "1");

if (!game.Deal())
{
    Console.WriteLine($"Deal {game.CardSupply.DeckSeed} was refused.");
    return 1;
}

PrintBoard(game.CardSupply);

CardOp hint = game.GetHint();
Console.WriteLine($"Hint: {hint}");

if (hint.Opcode == CardOp.Op.Move)
{
    CardAction action = new CardAction(game.CardSupply);
    // The hint's text, such as "MOVE Tableau3 Foundation0 1", is parsed back into an action on
    // this supply.
    action.Parse(hint.ToString().Split(' '), 0);

    if (game.IsActionAllowed(action, true))
    {
        game.CardSupply.RunAction(action);
    }
}

int automatic = 0;
// The counter rises only after a move has run, so it stays 0 when no automatic move exists.
for (CardAction move = game.GetAutomaticMove(); move != null; move = game.GetAutomaticMove(), automatic++)
{
    Console.WriteLine($"Automatic: {move.Ops[0]}");
    game.CardSupply.RunAction(move);
}

Console.WriteLine($"Automatic moves: {automatic}");

Console.WriteLine($"Score: {game.CardSupply.Score}");
PrintBoard(game.CardSupply);
return 0;

static void PrintBoard(Supply supply)
{
    Console.WriteLine("Free cells: " + Row(supply, "Free", 4));
    Console.WriteLine("Foundations: " + Row(supply, "Foundation", 4));

    for (int i = 0; i < 8; i++)
    {
        Console.WriteLine($"Tableau{i}: " + string.Join(" ", supply.GetPile("Tableau" + i).GetCards()));
    }
}

// Each pile's top card, or "--" where it is empty.
static string Row(Supply supply, string type, int count)
{
    return string.Join(" ", Enumerable.Range(0, count).Select(i => supply.GetPile(type + i).Top?.ToString() ?? "--"));
}
