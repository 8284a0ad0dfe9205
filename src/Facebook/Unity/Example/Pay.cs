/*
 * Example menu that lets the user type a product and start a canvas payment for it, with the
 * quantity fixed at one.
 */
namespace Facebook.Unity.Example
{
    using UnityEngine;

    internal class Pay : MenuBase
    {
        private string payProduct = string.Empty;

        public Pay()
        {
        }

        protected override void GetGui()
        {
            // Passed by ref so the text field writes the typed product straight back into
            // payProduct.
            this.LabelAndTextField("Product: ", ref this.payProduct);

            if (this.Button("Call Pay"))
            {
                this.CallFBPay();
            }

            GUILayout.Space(10);
        }

        private void CallFBPay()
        {
            // Each optional range, request, price-point and test-currency argument is passed as
            // null; the result goes to HandleResult.
            FB.Canvas.Pay(
                product: this.payProduct,
                action: "purchaseitem",
                quantity: 1,
                quantityMin: null,
                quantityMax: null,
                requestId: null,
                pricepointId: null,
                testCurrency: null,
                callback: this.HandleResult);
        }
    }
}
