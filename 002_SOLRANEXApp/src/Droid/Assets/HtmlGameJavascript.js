// Bridges the game page to the app: the page calls SolranexBridge.send(action, message, data) and
// the app's HTMLGameBridge.receive gets it as the JSON of a JavascriptResponse.
window.SolranexBridge = {
    send: function (action, message, data) {
        HTMLGameBridge.receive(JSON.stringify({ Action: action, Message: message, Data: data || {} }));
    }
};
